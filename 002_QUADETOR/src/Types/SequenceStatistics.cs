/*
 * The constructor computes summary statistics of a sample. It sorts the array in place, so the
 * caller's array is reordered, and then reads the median, the extremes and trimmed percentile
 * bounds by index. It also computes the mean, the population variance and the standard deviation.
 */
using System;

namespace QUADETOR.Types
{
    public class SequenceStatistics
    {
        public double Mean;
        public double Median;
        public double Minimum;
        public double Maximum;
        public double Variance;
        public double Standard_deviation;
        public double Percentil_95_Max;
        public double Percentil_95_Min;
        public double Percentil_90_Max;
        public double Percentil_90_Min;
        public double Percentil_80_Max;
        public double Percentil_80_Min;
        public double Percentil_75_Max;
        public double Percentil_75_Min;
        public double Percentil_50_Max;
        public double Percentil_50_Min;

        public SequenceStatistics(double[] data)
        {
            Array.Sort(data);
            int size = data.Length;
            // For an even size this takes the upper middle element without averaging: size 4 gives
            // index 2. An empty array throws IndexOutOfRangeException at this point.
            Median = data[size / 2];
            Minimum = data[0];
            Maximum = data[size - 1];

            double sum = 0.0d;
            foreach (double number in data)
            {
                var point = (double)number;
                sum += point;
            }
            sum /= size;
            Mean = sum;

            double variance = 0.0d;
            foreach (double number in data)
            {
                var point = (double)number;
                variance += (point - sum) * (point - sum);
            }
            // Dividing by size rather than size - 1 gives the population variance.
            variance /= size;
            Variance = variance;

            double sd = System.Math.Sqrt(variance);
            Standard_deviation = sd;

            // Each band trims the same count from both ends, using integer division. For 100
            // values, 100/40 = 2 gives indices 2 and 97, and for the 50 band 100/4 = 25 gives
            // indices 25 and 74.
            Percentil_95_Min = data[size / 40];
            Percentil_95_Max = data[size - 1 - size / 40];

            Percentil_90_Min = data[size / 20];
            Percentil_90_Max = data[size - 1 - size / 20];

            Percentil_80_Min = data[size / 10];
            Percentil_80_Max = data[size - 1 - size / 10];

            Percentil_75_Min = data[size / 8];
            Percentil_75_Max = data[size - 1 - size / 8];

            Percentil_50_Min = data[size / 4];
            Percentil_50_Max = data[size - 1 - size / 4];
        }
    }
}
