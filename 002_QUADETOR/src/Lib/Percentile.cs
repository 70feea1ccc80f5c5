/*
 * Tracks a stream of float samples and estimates its lower and upper percentile points without
 * storing every value. Each Add(float) updates the running Min and Max, counts samples outside two
 * pairs of limits, and keeps two sorted buffers: minT with the smallest values seen and maxT with
 * the largest. MinP and MaxP are then read from these buffers at a position scaled to the number
 * of samples so far. Add(float, DateTime) gathers samples into clock-aligned windows and feeds
 * each finished window's average into Add(float). Initialize, which both constructors call, must
 * run before Add because it sizes the buffers from cnt.
 */
using System;
using System.Collections.Generic;


namespace QUADETOR.Lib
{
    /// <summary>
    /// Dynamicky nastavuje 2 maxima a 2 minima tak ze cely rozsah je dal rozdelen na procenta.
    /// </summary>
    public class Percentile
    {
        #region vypoctove promenne

        /// <summary>
        /// Both buffers are kept in ascending order: minT holds up to minCnt of the smallest
        /// values, and maxT holds up to maxCnt of the largest, with the smallest of those at index
        /// 0.
        /// </summary>
        public List<float> minT;
        public List<float> maxT;
        public int cnt;
        public int Acnt;
        public int minCnt;
        public int maxCnt;
        public float minPLimit = 2.5f;
        public float maxPLimit = 2.5f;
        public float Max = float.MinValue;
        public float Min = float.MaxValue;
        /// <summary>
        /// These start at the opposite extremes, so they hold sentinels until the first sample is
        /// added.
        /// </summary>
        public float MinP = float.MinValue;
        public float MaxP = float.MaxValue;
        public TimeSpan TimeAVG = new TimeSpan(0, 10, 0);

        public int AvgCnt1 = 0;
        public int AvgCnt2 = 0;

        public double SumAvg1 = 0;
        public double SumAvg2 = 0;

        public float Avg1 { get { return (float)SumAvg1 / AvgCnt1; } }
        public float Avg2 { get { return (float)SumAvg2 / AvgCnt2; } }

        public DateTime TimeL0 = DateTime.MinValue;
        public DateTime TimeL1 = DateTime.MinValue;

        public float Limit100min = 0.0f;
        public float Limit100max = 0.0f;

        public float Limit95min = 0.0f;
        public float Limit95max = 0.0f;

        public int Err100cnt = 0;
        public int Err95cnt = 0;

        public float LastX = 0f;
        public float ActAvg = 0f;

        public float OKValue = 0f;
        public float ErrValue = 100f;

        /// <summary>
        /// Prepocitane % v Errech ... 100 Err je max kolik muze byt sumárnně špatných, 95 Err je 95 %
        /// </summary>
        public float Err100 { get { return (float)Err100cnt / Acnt * 100f; } }
        /// <summary>
        /// Each percentage divides by Acnt, so before any sample is added the result is NaN.
        /// </summary>
        public float Err95 { get { return (float)Err95cnt / Acnt * 100f; } }

        #endregion

        public Percentile(int cnt)
        {
            this.cnt = cnt;
            Initialize(2.5f, 2.5f);
        }

        public Percentile(int cnt,float minPLimit,float maxPLimit)
        {
            this.cnt = cnt;
            Initialize(minPLimit, maxPLimit);
        }

        public void Initialize(float minPLimit, float maxPLimit)
        {

            this.minPLimit = minPLimit;
            this.maxPLimit = maxPLimit;
            // Example: cnt 1000 with 2.5 gives 25 kept values per tail, but cnt 20 gives 0.5,
            // which truncates to 0 and turns that tail off.
            minCnt = (int)(cnt * (minPLimit /100f));
            maxCnt = (int)(cnt * (maxPLimit / 100f));
            minT = new List<float>(minCnt);
            maxT = new List<float>(maxCnt);
        }

        public void Add (double x)
        {
            // A finite double beyond float range becomes infinity when cast, and the float
            // overload then drops it.
            if (double.IsNaN(x))
                 return;
            if (double.IsInfinity(x))
                return;
            Add((float)x);
        }

        public void Add(float x)
        {
            try
            {
                if (float.IsNaN(x))
                    return;
                if (float.IsInfinity(x))
                    return;

                if (x < Min)
                    Min = x;
                if (x > Max)
                    Max = x;

                // The limits default to 0, so until they are set every nonzero sample raises
                // Err100cnt and Err95cnt, while exactly zero raises neither.
                if (x < Limit100min)
                    Err100cnt++;

                if (x > Limit100max)
                    Err100cnt++;

                if (x < Limit95min)
                    Err95cnt++;

                if (x > Limit95max)
                    Err95cnt++;

                // A tail that keeps no values reports that side's extreme.
                if (minCnt == 0)
                    MinP = Min;
                else if (Acnt < minCnt)
                {
                    // While filling, x goes in before the first larger value, or at the end, so
                    // minT stays ascending. Acnt counts all samples, so minT holds minCnt values
                    // once that many have been added.
                    bool ins = false;
                    for (int i = 0; i < minT.Count; i++)
                    {
                        if (x < minT[i])
                        {
                            minT.Insert(i, x);
                            ins = true;
                            break;
                        }
                    }
                    if (ins == false)
                        minT.Add(x);

                }
                else
                {
                    // Once full, only a value below the largest kept one gets in. The loop is sure
                    // to find a slot, and RemoveAt(minCnt) then drops the old largest.
                    if (x < minT[minCnt - 1])
                    {
                        for (int i = 0; i < minCnt; i++)
                        {
                            if (x < minT[i])
                            {
                                minT.Insert(i, x);
                                break;
                            }
                        }
                        minT.RemoveAt(minCnt);
                    }
                }
                
                if (maxCnt == 0)
                    MaxP = Max;
                else if (Acnt < maxCnt)
                {
                    bool ins = false;
                    // The search runs from the top, so x goes just after the last smaller value,
                    // or at index 0 if none is smaller.
                    for (int i = maxT.Count-1; i >=0; i--)
                    {
                        if (x > maxT[i])
                        {
                            maxT.Insert(i+1, x);
                            ins = true;
                            break;
                        }
                    }
                    if (ins == false)
                        maxT.Insert(0, x);
                }
                else
                {
                    // A new value must beat the smallest kept one. Removing index 0 afterward
                    // keeps exactly maxCnt values.
                    if (x > maxT[0])
                    {
                        for (int i = maxCnt - 1; i >= 0; i--)
                        {
                            if (x > maxT[i])
                            {
                                maxT.Insert(i + 1, x);
                                break;
                            }
                        }
                        maxT.RemoveAt(0);
                    }
                }
                Acnt++;
                // Example: after 400 samples at 2.5 the index is 10, so MinP is the 11th smallest
                // value kept. Clamping to Count - 1 stops the index from passing the buffer once
                // Acnt outgrows cnt.
                int maxIndex = (int)(Acnt * (maxPLimit / 100f));
                int minIndex = (int)(Acnt * (minPLimit / 100f));
                if (minIndex >= minT.Count)
                    minIndex = minT.Count - 1;
                if (maxIndex >= maxT.Count)
                    maxIndex = maxT.Count - 1;
                if (minCnt > 0)
                    MinP = minT[minIndex];
                // maxT is ascending, so the offset is counted down from its largest end.
                if (maxCnt > 0)
                    MaxP = maxT[maxT.Count-1 - maxIndex];

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Add musi byt vždy voláno a pokus se žádná hodnota nového průměru
        /// nedetekuje tak se najvázané hodnoty vložje do 1.průměru, na který
        /// se nastavi dané časové omezení. 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="time"></param>
        public void Add(float x,DateTime time)
        {
            if (float.IsNaN(x))
                return;
            if (float.IsInfinity(x))
                return;
            if (time == DateTime.MinValue)
                return;
            if (time == DateTime.MaxValue)
                return;

            if (TimeL0 == DateTime.MinValue)
            {
                // Example: 14:37:20 with a 10-minute span gives mi 7, so the window starts at
                // 14:30:00.
                int mi = (int)(time.Minute % TimeAVG.TotalMinutes);
                TimeL0 = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute - mi, 0);
            }
            if (TimeL1 == DateTime.MinValue)
            {
                TimeL1 = time;
            }
            
            // The sample that closes a window is left out of the average passed to Add(float) and
            // becomes the first sample of the next window.
            if (time - TimeL0 >= TimeAVG)
            {
                int mi = (int)(time.Minute % TimeAVG.TotalMinutes);
                TimeL0 = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute - mi, 0);
                Add(Avg1);
                SumAvg1 = 0;
                AvgCnt1 = 0;
            }
            SumAvg1 += x;
            AvgCnt1 ++;
            LastX = x;
        }
    }    
}
