/*
 * Turns SMP archive records into objects and back. Each record class has a static getRangeBase
 * that walks a list of long answer messages. It reads a shared base status with read_ByteArray(4,
 * 19), moves the counter to offset 19, cuts the rest into fixed-length records and builds one
 * object per record through fromByteArray. Any InvalidStructureException is counted on the
 * DownloadRequest as an empty or a bad record. SmpArchiveMain's layout and per-feeder array sizes
 * come from an SmpArcConfig, and the same config must be in place when toByteArray writes the
 * record back. ChangeArcConfig remaps the stored harmonic bytes when a record moves to a config
 * with a different harmonic layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADETOR.Communication;
using QUADETOR.Types;
using QUADETOR.Lib;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
  /// <summary>
  /// Zakladni archiv pro SMP2
  /// </summary>
  [NonPersistent]
	public class SmpArchiveMain : SmpArchiveBase
  {
    protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmpArchiveMain));

    #region variables

    /// <summary>
    /// These fields are only declared here. None of the code below reads or assigns them.
    /// </summary>
    private ushort[] AnalogIavg;
    private ushort[] AnalogImax;
    private ushort[] AnalogImin;

    [NonPersistent]
    public SmpArchiveMainData[] I;

    private SmpArchiveMainU _U;
    
    [NonPersistent]
    public SmpArchiveMainP[] P;
    [NonPersistent]
    public SmpArchiveMainP[] Pfh;
    [NonPersistent]
    public SmpArchiveMainP[] Q;
    [NonPersistent]
    public SmpArchiveMainP[] Qfh;
    
    [NonPersistent]
    public SmpArchiveMainPowerSD[] S;
    [NonPersistent]
    public SmpArchiveMainPowerSD[] D;

    // active power
    // fundamental harmonic active power
    // reactive power
    // fundemental reactive power
    // apparent power
    // distortion power

    SmpArchiveMainf _f;
    SmpArchiveMainHarm _Harm; 

    [NonPersistent]
    public SmpArchiveMainFlicker Flicker;

    [NonPersistent]
    public SmpArchiveMainUnbalance UnbalanceU;
    [NonPersistent]
    public SmpArchiveMainUnbalance[] UnbalanceI;
    [NonPersistent]
    public SmpArchiveMainUnbalance UnbalanceUfi;
    [NonPersistent]
    public SmpArchiveMainUnbalance[] UnbalanceIfi;

    [NonPersistent]
    public SmpArchiveMainData THDu;
    [NonPersistent]
    public SmpArchiveMainData[] THDi;

    SmpArcConfig _arcConfig;

    DateTime _Time;
    byte _OverflowStatus;
    byte _UnderflowStatus;
    ushort _flags; // 15B
    ushort _IO;

    #endregion variables

    /// <summary>
    /// Splits every answer into SmpArchiveMain records of arcConfig.getArchiveLength() bytes each,
    /// where the config sets the length. The try wraps the whole message loop, so an exception
    /// other than InvalidStructureException ends the download parse and returns only the records
    /// built so far.
    /// </summary>
    public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, DownloadRequest DR)
    {
      List<SmpArchiveBase> outList = new List<SmpArchiveBase>();

      bool isempty = false;
      // The start holds a large sentinel and the stop holds 0. The first empty record moves both
      // to its own index, and later ones only widen the range.
      ulong empty_start = 1000000000000;
      ulong empty_stop = 0;

      try
      {
        ushort arclength = DR.arcConfig.getArchiveLength();

        for( int i=0; i<answers.Count; i++)
        {
          MessageQuadetorLong a = answers[i];

          // Messages shorter than 20 bytes carry no record bytes after the 19-byte header and are
          // skipped.
          if (a.bytes.Length >= 20)
          {
            ByteArray baseArray = a.read_ByteArray(4, 19);  // 2TJIxx
            a.counter = 19;

            // Integer division drops a trailing partial record. With messageLength 215 and
            // arclength 100, (215 + 4 - 19) / 100 = 2 records.
            for (int q = 0; q < (a.messageLength + 4 - 19) / arclength; q++)
            {
              try
              {
                outList.Add(new SmpArchiveMain(baseArray, a.read_ByteArray(arclength), DR.arcConfig));
              }
              catch (InvalidStructureException ise)
              {
                if (ise.Message != "EMPTY")
                {
                  // The record number assumes every message holds the same count of records. With
                  // start 1000, 5 records per message, i = 2 and q = 3, it logs 1013.
                  log.Error("Invalid archive structure nr.: " + (DR.archiveStartAddress + i * ((a.messageLength + 4 - 19) / arclength) + q));
                  DR.BadRecords++;
                }
                else
                {
                  isempty = true;
                  DR.EmptyRecords++;

                  // Same index formula as the bad-record log. It only feeds the single summary
                  // line written after the loop.
                  ulong curpos = DR.archiveStartAddress + (ulong)(i * ((a.messageLength + 4 - 19) / arclength) + q);
                  if (curpos > empty_stop) empty_stop = curpos;
                  if (curpos < empty_start) empty_start = curpos;
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        log.Debug(ex.Message);
      }

      if (isempty)
        log.Info("Empty region.  Rec:[" + empty_start + " - " + empty_stop + "]");
      return outList;
    }

    public SmpArchiveMain()
    {
    }

    public SmpArchiveMain(ByteArray baseStatus, ByteArray data, SmpArcConfig ac, Session session)
      :base(baseStatus, session)
    {
      fromByteArray(data, ac);
    }

    /// <summary>
    /// Picks one of three layouts from config flags: isSMC, isSMC2, or the base SMP 2 layout. Every
    /// branch first checks that the length equals getArchiveLength() and runs checkZeroAndCRC. The
    /// counter then starts at 1 because byte 0 is the leading byte that toByteArray writes as 0.
    /// </summary>
    private void fromByteArray(ByteArray data, SmpArcConfig ac)
    {
      if (data.bytes.Length != ac.getArchiveLength())
        throw new InvalidStructureException("Incorect data lenght in " + ToString());
      checkZeroAndCRC(data);

      if (ac.isSMC)
      {
        data.counter = 1;


        // The SMC record is short: a u64 big-endian millisecond time, then four u16 maxima and
        // minima. Everything the record lacks is filled with 0xffff or left as empty arrays.
        Time = QUADETORTime.milisecondsToTime(data.read_u64_BE());
        ushort tempmax = data.read_u16_BE();
        ushort D1max = data.read_u16_BE();
        ushort U12min = data.read_u16_BE();
        ushort U12max = data.read_u16_BE();

        f = new SmpArchiveMainf();
        f.avg_temp = 0xffff;
        f.max_temp = tempmax;
        f.min_temp = 0xffff;




        // An SMC record maps its D1 maximum into the first feeder's current data and its U12
        // minimum and maximum into the line-to-line voltage.
        I = new SmpArchiveMainData[1];

        I[0] = new SmpArchiveMainData();
        I[0].avg_D1 = 0xffff;
        I[0].max_D1 = D1max;
        I[0].min_D1 = 0xffff;

        U = new SmpArchiveMainU();
        U.avg_uLL1 = 0xffff;
        U.max_uLL1 = U12max;
        U.min_uLL1 = U12min;

        THDu = new SmpArchiveMainData();
        // Zero-length arrays let the foreach loops in toByteArray run without writing anything for
        // these groups.
        THDi = new SmpArchiveMainData[0];

        P = new SmpArchiveMainP[0];
        Pfh = new SmpArchiveMainP[0];
        Q = new SmpArchiveMainP[0];
        Qfh = new SmpArchiveMainP[0];
        S = new SmpArchiveMainPowerSD[0];
        D = new SmpArchiveMainPowerSD[0];

        Harm = new SmpArchiveMainHarm();

        Flicker = new SmpArchiveMainFlicker();
        UnbalanceU = new SmpArchiveMainUnbalance();
        UnbalanceI = new SmpArchiveMainUnbalance[0];
        UnbalanceUfi = new SmpArchiveMainUnbalance();
        UnbalanceIfi = new SmpArchiveMainUnbalance[0];

        arcConfig = ac;

        return;
      }

      // SMC2 always uses a single feeder. The base layout below replaces this with the config's
      // feeder count.
      int numberoffeeders = 1;

      

      if (ac.isSMC2)
      {
        data.counter = 1;

        // SMC2 has no status, flag or IO fields, so values follow directly after the time. Harm
        // and Flicker are built empty, not read from data.
        Time = QUADETORTime.milisecondsToTime(data.read_u64_BE());
        U = new SmpArchiveMainU(data, ac);

        I = new SmpArchiveMainData[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          I[i] = new SmpArchiveMainData(data, (byte)ac.iL);

        THDu = new SmpArchiveMainData(data, ac.uTHD);
        THDi = new SmpArchiveMainData[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          THDi[i] = new SmpArchiveMainData(data, ac.iTHD);

        P = new SmpArchiveMainP[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          P[i] = new SmpArchiveMainP(data, ac.pwr);

        Pfh = new SmpArchiveMainP[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          Pfh[i] = new SmpArchiveMainP(data, ac.pwrfh);

        Q = new SmpArchiveMainP[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          Q[i] = new SmpArchiveMainP(data, ac.var);

        Qfh = new SmpArchiveMainP[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          Qfh[i] = new SmpArchiveMainP(data, ac.varfh);

        S = new SmpArchiveMainPowerSD[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          S[i] = new SmpArchiveMainPowerSD(data, ac.VA);

        D = new SmpArchiveMainPowerSD[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          D[i] = new SmpArchiveMainPowerSD(data, ac.D);


        f = new SmpArchiveMainf(data, ac);
        UnbalanceU = new SmpArchiveMainUnbalance(data, ac.unbalance);
        UnbalanceI = new SmpArchiveMainUnbalance[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          UnbalanceI[i] = new SmpArchiveMainUnbalance(data, ac.unbalance);
        UnbalanceUfi = new SmpArchiveMainUnbalance(data, ac.unbalance);
        UnbalanceIfi = new SmpArchiveMainUnbalance[numberoffeeders];
        for (int i = 0; i < numberoffeeders; i++)
          UnbalanceIfi[i] = new SmpArchiveMainUnbalance(data, ac.unbalance);

        Harm = new SmpArchiveMainHarm();
        Flicker = new SmpArchiveMainFlicker();

        arcConfig = ac;
        return;
      }


      //***********************************  Base SMP 2 archive
      data.counter = 1;

      // ReadProperties reads 1 + 8 + 1 + 1 + 2 + 2 bytes, ending exactly at offset 15. Setting the
      // counter to 15 afterwards keeps the value block at that offset.
      ReadProperties(data, ac);

      numberoffeeders = ac.NumberOfActiveFeeders;

      data.counter = 15;

      // The read order must match toByteArray exactly. It is U, per-feeder I, THDu, per-feeder
      // THDi, then P, Pfh, Q, Qfh, S and D per feeder, then f, Harm, Flicker and the four
      // unbalance groups. Each sub-object reads only the fields its config byte enables.
      U = new SmpArchiveMainU(data, ac);

      I = new SmpArchiveMainData[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        I[i] = new SmpArchiveMainData(data, (byte)ac.iL);

      THDu = new SmpArchiveMainData(data, ac.uTHD);
      THDi = new SmpArchiveMainData[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        THDi[i] = new SmpArchiveMainData(data, ac.iTHD);

      P = new SmpArchiveMainP[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        P[i] = new SmpArchiveMainP(data, ac.pwr);

      Pfh = new SmpArchiveMainP[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        Pfh[i] = new SmpArchiveMainP(data, ac.pwrfh);

      Q = new SmpArchiveMainP[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        Q[i] = new SmpArchiveMainP(data, ac.var);

      Qfh = new SmpArchiveMainP[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        Qfh[i] = new SmpArchiveMainP(data, ac.varfh);

      S = new SmpArchiveMainPowerSD[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        S[i] = new SmpArchiveMainPowerSD(data, ac.VA);

      D = new SmpArchiveMainPowerSD[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        D[i] = new SmpArchiveMainPowerSD(data, ac.D);


      f = new SmpArchiveMainf(data, ac);
      Harm = new SmpArchiveMainHarm(data, ac);
      Flicker = new SmpArchiveMainFlicker(data, ac);
      // Every unbalance group is read with the same ac.unbalance byte, so either all of them are
      // present or none are.
      UnbalanceU = new SmpArchiveMainUnbalance(data, ac.unbalance);
      UnbalanceI = new SmpArchiveMainUnbalance[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        UnbalanceI[i] = new SmpArchiveMainUnbalance(data, ac.unbalance);
      UnbalanceUfi = new SmpArchiveMainUnbalance(data, ac.unbalance);
      UnbalanceIfi = new SmpArchiveMainUnbalance[numberoffeeders];
      for (int i = 0; i < numberoffeeders; i++)
        UnbalanceIfi[i] = new SmpArchiveMainUnbalance(data, ac.unbalance);
    }

    public SmpArchiveMain(ByteArray baseData, ByteArray data, SmpArcConfig ac)
      : base(baseData)
    {
      fromByteArray(data, ac);
    }

    /// <summary>
    /// Always writes the base SMP 2 layout, whatever flags the stored arcConfig carries. The buffer
    /// is sized by the config's archive length, so the enabled groups must add up to that length.
    /// genCrc runs last, after every value is in place.
    /// </summary>
    public override ByteArray toByteArray()
    {
      ByteArray data = new ByteArray(arcConfig.getArchiveLength());

      data.counter = 0;
      data.append_u8(0);

      PropertiesToByteArray(ref data);
      
      // Matches the offset fromByteArray uses after reading the properties. PropertiesToByteArray
      // has already ended at offset 15.
      data.counter = 15;
      U.toByteArray(ref data, arcConfig);
      foreach (SmpArchiveMainData i in I)
        i.toByteArray(ref data, (byte) arcConfig.iL);
      THDu.toByteArray(ref data, arcConfig.uTHD);
      foreach (SmpArchiveMainData i in THDi)
        i.toByteArray(ref data, arcConfig.iTHD);
      foreach (SmpArchiveMainP i in P)
        i.toByteArray(ref data, arcConfig.pwr);
      foreach (SmpArchiveMainP i in Pfh)
        i.toByteArray(ref data, arcConfig.pwrfh);
      foreach (SmpArchiveMainP i in Q)
        i.toByteArray(ref data, arcConfig.var);
      foreach (SmpArchiveMainP i in Qfh)
        i.toByteArray(ref data, arcConfig.varfh);
      foreach (SmpArchiveMainPowerSD i in S)
        i.toByteArray(ref data, arcConfig.VA);
      foreach (SmpArchiveMainPowerSD i in D)
        i.toByteArray(ref data, arcConfig.D);

      f.toByteArray(ref data, arcConfig);
      Harm.toByteArray(ref data, arcConfig);
      Flicker.toByteArray(ref data, arcConfig);
      UnbalanceU.toByteArray(ref data, arcConfig.unbalance);
      foreach (SmpArchiveMainUnbalance i in UnbalanceI)
        i.toByteArray(ref data, arcConfig.unbalance);
      UnbalanceUfi.toByteArray(ref data, arcConfig.unbalance);
      foreach (SmpArchiveMainUnbalance i in UnbalanceIfi)
        i.toByteArray(ref data, arcConfig.unbalance);

      data.genCrc();
      return data;
    }

    /// <summary>
    /// Reads the 14 bytes of time, status, flags and IO from the current counter and also stores
    /// the config. Without that stored config, a later toByteArray or getArcLen call has no config
    /// to use.
    /// </summary>
    public void ReadProperties(ByteArray data, SmpArcConfig ac)
    {
      Time = QUADETORTime.milisecondsToTime(data.read_u64_BE());
      OverflowStatus = data.read_u8();
      UnderflowStatus = data.read_u8();
      flags = data.read_u16_BE();
      IO = data.read_u16_BE();
      arcConfig = ac;
    }

    /// <summary>
    /// Writes in the same order and with the same widths as ReadProperties, so a parsed record
    /// round-trips.
    /// </summary>
    public void PropertiesToByteArray(ref ByteArray data)
    {
      data.append_u64_BE(QUADETORTime.timeToMiliseconds(Time));
      data.append_u8(OverflowStatus);
      data.append_u8(UnderflowStatus);
      data.append_u16_BE(flags);
      data.append_u16_BE(IO);
    }



    /// <summary>
    /// When the harmonic masks, harmonic degree, interharmonic mask and feeder count all match,
    /// only the config is swapped and HarmBA stays as it is. Otherwise HarmBA is rebuilt in one
    /// pass over the union of both layouts. An old value is copied where the slot existed before,
    /// and a filler is written where it did not. A slot is appended only if it exists in the new
    /// layout.
    /// </summary>
    public void ChangeArcConfig(SmpArcConfig newArcConfig)
    {
      if (newArcConfig.harm == arcConfig.harm && 
        newArcConfig.harm_degree == arcConfig.harm_degree && 
        newArcConfig.interharm == arcConfig.interharm && 
        newArcConfig.NumberOfActiveFeeders == arcConfig.NumberOfActiveFeeders)
      {
        arcConfig = newArcConfig;
        return;
      }

      if (Harm == null)
        Harm = new SmpArchiveMainHarm();
      if (Harm.HarmBA == null)
        Harm.HarmBA = new byte[] { };


      ByteArray ba = new ByteArray(Harm.HarmBA);
      int ba_length = ba.bytes.Length - 1; // interharm neulozi posledni byte:[(uCrc<<8)|0xff ]
      ByteArray outba = new ByteArray(newArcConfig.getHarmLength());

      // The low 6 bits hold the highest degree n, from 0 to 63. Mharm_degreeEven and
      // Mharm_degreeAngle are separate flag bits in the same value.
      ushort oldarchharmdegree = (ushort)(arcConfig.harm_degree & 0x3f);
      bool oldachcEven = ((arcConfig.harm_degree & SmpArcConfig.Mharm_degreeEven) != 0) ? true : false;
      bool oldHasAngles = ((arcConfig.harm_degree & SmpArcConfig.Mharm_degreeAngle) != 0) ? true : false;

      ushort newarchharmdegree = (ushort)(newArcConfig.harm_degree & 0x3f);
      bool newachcEven = ((newArcConfig.harm_degree & SmpArcConfig.Mharm_degreeEven) != 0) ? true : false;
      bool newHasAngles = ((newArcConfig.harm_degree & SmpArcConfig.Mharm_degreeAngle) != 0) ? true : false;

      // Loops run to the larger degree and the larger feeder count, so the read and write
      // conditions can each filter their own slots.
      ushort maxharmdegree = Math.Max(oldarchharmdegree, newarchharmdegree);

      ushort oldActiveFeeders = arcConfig.NumberOfActiveFeeders;
      ushort newActiveFeeders = newArcConfig.NumberOfActiveFeeders;
      ushort maxFeeders = Math.Max(oldActiveFeeders, newActiveFeeders);
      ba.counter = 0;

      ushort val_u;

      // Feeder 0 walks channel bits 0 to 7, while later feeders use only bits 4 to 7. Without the
      // Even flag, only slots where n % 2 == 0 are counted. For example, degree 10 without the
      // flag gives n = 0, 2, ..., 10, which is six values per channel.
      for (int i = 0; i < maxFeeders; i++) // harmonic 
        for (int q = (i == 0) ? 0 : 4; q < 8; q++)
          for (int n = 0; n <= maxharmdegree; n++)
          {
            // A read happens only while bytes remain before ba_length. Once the old data runs out,
            // every remaining slot gets the 0xffff filler. The loop order here fixes the byte
            // order used for both reading and writing.
            if (ba.counter < ba_length && (arcConfig.harm & (1 << q)) != 0 && 
              (oldachcEven || (n % 2 == 0)) && 
              n <= oldarchharmdegree && 
              i < oldActiveFeeders)
              val_u = ba.read_u16_BE();
            else
              val_u = 0xffff;

            if ((newArcConfig.harm & (1 << q)) != 0 && 
              ((newachcEven || (n % 2 == 0))) && 
              (n <= newarchharmdegree) && 
              i < newActiveFeeders)
              outba.append_u16_BE(val_u);
          }

      // Same walk as above, but selected by the interharm mask. Its slots follow all harmonic
      // slots in HarmBA.
      for (int i = 0; i < maxFeeders; i++) // interharmonics
        for (int q = (i == 0) ? 0 : 4; q < 8; q++)
          for (int n = 0; n <= maxharmdegree; n++)
          {
            if (ba.counter < ba_length && (arcConfig.interharm & (1 << q)) != 0 && 
              ((oldachcEven || (n % 2 == 0)) && (n <= oldarchharmdegree) && 
                i < oldActiveFeeders && ba.counter < ba_length))
              val_u = ba.read_u16_BE();
            else
              val_u = 0xffff;

            if ((newArcConfig.interharm & (1 << q)) != 0 && 
              ((newachcEven || (n % 2 == 0)) && (n <= newarchharmdegree) && 
              i < newActiveFeeders))
              outba.append_u16_BE(val_u);
          }

      // Angle slots exist only when the Angle flag is set. They use harm bits 4 to 7 (0x10 << q)
      // for every feeder, including feeder 0. Missing angles are filled with 0x7fff instead of
      // 0xffff.
      for (int i = 0; i < maxFeeders; i++) // load phases
        for (int q = 0; q < 4; q++)
          for (int n = 0; n <= maxharmdegree; n++)
          {
            if (ba.counter < ba_length && 
              (arcConfig.harm & (0x10 << q)) != 0 && 
              (oldachcEven || (n % 2 == 0)) && 
              n <= oldarchharmdegree && oldHasAngles && 
              i < oldActiveFeeders && ba.counter < ba_length)
              val_u = ba.read_u16_BE();
            else
              val_u = 0x7fff;

            if ((newArcConfig.harm & (0x10 << q)) != 0 && 
              (newachcEven || (n % 2 == 0)) && 
              n <= newarchharmdegree && 
              newHasAngles && 
              i < newActiveFeeders)
              outba.append_u16_BE(val_u);
          }

      // The config is swapped only after the new array is complete, because every condition above
      // compares against the old arcConfig.
      Harm.HarmBA = outba.bytes;
      arcConfig = newArcConfig;
    }

    [NonPersistent]
    public SmpArchiveMainU U
    {
      get { return _U; }
      set { _U = value; }
    }
    [NonPersistent]
    public SmpArchiveMainf f
    {
      get { return _f; }
      set { _f = value; }
    }
    [NonPersistent]
    public SmpArchiveMainHarm Harm
    {
      get { return _Harm; }
      set { _Harm = value; }
    }

    [NonPersistent]
    public SmpArcConfig arcConfig
    {
      get { return _arcConfig; }
      set { _arcConfig = value; }
    }

    [NonPersistent]
    public DateTime Time
    {
      get { return _Time; }
      set { _Time = value; }
    }
    public byte OverflowStatus
    {
      get { return _OverflowStatus; }
      set { _OverflowStatus = value; }
    }
    public byte UnderflowStatus
    {
      get { return _UnderflowStatus; }
      set { _UnderflowStatus = value; }
    }
    public ushort flags
    {
      get { return _flags; }
      set { _flags = value; }
    }
    public ushort IO
    {
      get { return _IO; }
      set { _IO = value; }
    }

    /// <summary>
    /// Returns the length from the stored config, so it needs arcConfig to be set.
    /// </summary>
    public override ushort getArcLen()
    {
      return arcConfig.getArchiveLength();
    }
  }
  [NonPersistent]
	public class SmpArchiveLog : SmpArchiveBase
  {
    protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmpArchiveLog));

    [NonPersistent]
    private ushort _EventType;
    private DateTime _StartTime;
    private DateTime _EndTime;
    private ulong _Additional;
    public override DateRange GetDateRange()
    {
      return new DateRange(StartTime, EndTime);
    }

    public override ushort getArcLen()
    {
      // The fields take 1 + 2 + 8 + 8 + 8 = 27 bytes, two fewer than this record length.
      return 29;
    }

    public SmpArchiveLog(Session session)
      : base(session)
    {
    }
    public SmpArchiveLog()
    {
    }
    public SmpArchiveLog(ByteArray baseStatus, ByteArray data, Session session)
      : base(baseStatus, session)
    {
      fromByteArray(data);
    }

    public SmpArchiveLog(ByteArray baseArray, ByteArray structure)
      : base(baseArray)
    {
      fromByteArray(structure);
    }

    [NonPersistent]
    public ushort EventType
    {
      get { return _EventType; }
      set { _EventType = value; }
    }
    [NonPersistent]
    public DateTime StartTime
    {
      get { return _StartTime; }
      set { _StartTime = value; }
    }
    [NonPersistent]
    public DateTime EndTime
    {
      get { return _EndTime; }
      set { _EndTime = value; }
    }
    [NonPersistent]
    public ulong AdditionalN
    {
      get { return _Additional; }
      set { _Additional = value; }
    }

    /// <summary>
    /// The length is not checked here. checkZeroAndCRC runs first, then fields are read from offset
    /// 1, past the leading byte.
    /// </summary>
    public override void fromByteArray(ByteArray data)
    {
      checkZeroAndCRC(data);

      data.counter = 1;
      EventType = data.read_u16_BE();
      StartTime = QUADETORTime.milisecondsToTime(data.read_u64_BE());
      EndTime = QUADETORTime.milisecondsToTime(data.read_u64_BE());
      AdditionalN = data.read_u64_BE();
    }

    public override ByteArray toByteArray()
    {
      // A throwaway instance supplies the fixed 29-byte length. The leading byte is written as 0,
      // and genCrc runs after all fields are appended.
      ByteArray data = new ByteArray(new SmpArchiveLog().getArcLen());

      data.counter = 0;
      data.append_u8(0);
      data.append_u16_BE(EventType);
      data.append_u64_BE(QUADETORTime.timeToMiliseconds(StartTime));
      data.append_u64_BE(QUADETORTime.timeToMiliseconds(EndTime));
      data.append_u64_BE(AdditionalN);

      data.genCrc();
      return data;
    }

    /// <summary>
    /// Uses the same splitting scheme as SmpArchiveMain.getRangeBase, with a fixed 29-byte record.
    /// The try sits inside the message loop, so a failure in one message skips only that message.
    /// The logged record number adds just q to the start address.
    /// </summary>
    public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, DownloadRequest DR)
    {
      List<SmpArchiveBase> outList = new List<SmpArchiveBase>();
      ushort arclength = new SmpArchiveLog().getArcLen();

      foreach (MessageQuadetorLong m in answers)
      {
        try
        {
          if (m.bytes.Length >= 20)  // 2TJIxx
          {
            ByteArray baseArray = m.read_ByteArray(4, 19);
            m.counter = 19;
            for (int q = 0; q < (m.messageLength + 4 - 19) / arclength; q++)
            {
              try
              {
                outList.Add(new SmpArchiveLog(baseArray, m.read_ByteArray(arclength)));
              }
              catch (InvalidStructureException ise)
              {
                if (ise.Message != "EMPTY")
                {
                  log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + q) + "]");
                  log.Debug(ise);
                  DR.BadRecords++;
                }
                else
                {
                  DR.EmptyRecords++;
                  log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + q) + "]");
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          log.Debug(ex.Message);
        }
      }

      return outList;
    }
  }
  [NonPersistent]
	public class SmpArchivePqOscilogram : SmpArchiveBase
  {
    protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmpArchivePqOscilogram));

    /// <summary>
    /// Starts at 0xff until fromByteArray reads a value or a caller sets one.
    /// </summary>
    byte _WaveIndex = 0xff;
    DateTime _TimeOfEvent;

    DateTime _StartTime;
    byte[] _Data;
    float _CalU;
    float _CalI;

    public override DateRange GetDateRange()
    {
      return new DateRange(StartTime, StartTime);
    }

    public override ushort getArcLen()
    {
      return 540;
    }

    public SmpArchivePqOscilogram()
    { }
    public SmpArchivePqOscilogram(Session session)
      : base(session)
    {
    }
    public SmpArchivePqOscilogram(ByteArray baseStatus, ByteArray data, Session session)
      :base (baseStatus, session)
    {
      fromByteArray(data);
    }

    public SmpArchivePqOscilogram(ByteArray baseArray, ByteArray structure)
      : base(baseArray)
    {
      fromByteArray(structure);
    }
    
    [NonPersistent]
    public DateTime TimeOfEventN
    {
      get { return _TimeOfEvent; }
      set { _TimeOfEvent = value; }
    }
    [NonPersistent]
    public DateTime StartTime
    {
      get { return _StartTime; }
      set { _StartTime = value; }
    }
    [NonPersistent]
    public byte WaveIndexN
    {
      get { return _WaveIndex; }
      set { _WaveIndex = value; }
    }
    public byte[] Data
    {
      get { return _Data; }
      set { _Data = value; }
    }
    public float CalU
    {
      get { return _CalU; }
      set { _CalU = value; }
    }
    public float CalI
    {
      get { return _CalI; }
      set { _CalI = value; }
    }

    /// <summary>
    /// The header after the leading byte is 8 + 8 + 1 + 4 + 4 = 25 bytes, ending at offset 26. Data
    /// takes the length minus 28, so a 540-byte record yields 512 bytes of samples and leaves 2
    /// trailing bytes.
    /// </summary>
    public override void fromByteArray(ByteArray data)
    {
      checkZeroAndCRC(data);

      data.counter = 1;
      TimeOfEventN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
      StartTime = QUADETORTime.milisecondsToTime(data.read_u64_BE());
      WaveIndexN = data.read_u8();
      CalU = data.read_float_be();
      CalI = data.read_float_be();
      Data = data.read_ByteArray((ushort)(data.bytes.Length - 28)).bytes;
    }
    public override ByteArray toByteArray()
    {
      // The size mirrors fromByteArray: 512 data bytes give a 540-byte record, so the length
      // follows Data rather than getArcLen.
      ByteArray data = new ByteArray((ushort)(Data.Length + 28));

      data.counter = 0;
      data.append_u8(0);
      data.append_u64_BE(QUADETORTime.timeToMiliseconds(TimeOfEventN));
      data.append_u64_BE(QUADETORTime.timeToMiliseconds(StartTime));
      data.append_u8(WaveIndexN);
      data.append_float_be(CalU);
      data.append_float_be(CalI);
      data.append_ByteArray(Data);

      data.genCrc();
      return data;
    }

    /// <summary>
    /// Uses the same splitting and counting scheme as SmpArchiveLog.getRangeBase, with 540-byte
    /// records.
    /// </summary>
    public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, DownloadRequest DR)
    {
      List<SmpArchiveBase> outList = new List<SmpArchiveBase>();
      ushort arclength = new SmpArchivePqOscilogram().getArcLen();

      foreach (MessageQuadetorLong m in answers)
      {
        try
        {
          if (m.bytes.Length >= 20)  // 2TJIxx
          {
            ByteArray baseArray = m.read_ByteArray(4, 19);
            m.counter = 19;
            for (int q = 0; q < (m.messageLength + 4 - 19) / arclength; q++)
            {
              try
              {
                outList.Add(new SmpArchivePqOscilogram(baseArray, m.read_ByteArray(arclength)));
              }
              catch (InvalidStructureException ise)
              {
                if (ise.Message != "EMPTY")
                {
                  log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + q) + "]");
                  log.Debug(ise);
                  DR.BadRecords++;
                }
                else
                {
                  DR.EmptyRecords++;
                  log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + q) + "]");
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          log.Debug(ex.Message);
        }
      }

      return outList;
    }
  }

  [NonPersistent]
  public class SmpArchiveMainUnbalance : QuadetorStructureByteConfig
  {
    public ushort u1, u2, u3, u4;

    public SmpArchiveMainUnbalance(Session session)
      : base(session)
    { }

    public SmpArchiveMainUnbalance()
    { }

    public SmpArchiveMainUnbalance(ByteArray data, byte configByte)
    {
      fromByteArray(data, configByte);
    }

    public SmpArchiveMainUnbalance(ByteArray data, byte configByte, Session session)
      : base(session)
    {
      fromByteArray(data, configByte);
    }

    /// <summary>
    /// The reads must stay in the order u1 to u4 to match toByteArray.
    /// </summary>
    public override void fromByteArray(ByteArray data, byte configByte)
    {
      if ((configByte & 1) != 0)
      {
        u1 = data.read_u16_BE();
        u2 = data.read_u16_BE();
        u3 = data.read_u16_BE();
        u4 = data.read_u16_BE();
      }
    }

    public override void toByteArray(ref ByteArray data, byte configByte)
    {
      if ((configByte & 1) != 0)
      {
        data.append_u16_BE(u1);
        data.append_u16_BE(u2);
        data.append_u16_BE(u3);
        data.append_u16_BE(u4);
      }
    }
  }
  [NonPersistent]
  public class SimonI2KalibrationPhase : QuadetorStructure
  {
    public byte Krok;
    public byte Faze;
    public byte Mode;
    public byte CMD;
    public byte RQS;
    /// <summary>
    /// All arrays are allocated at construction, so fromByteArray and the setters fill them in
    /// place. Input and InputTol always have 4 entries.
    /// </summary>
    public float[] Input = new float[4];
    public float[] InputTol = new float[4];

    public float[] Values = new float[4];
    public short[] Data = new short[32];
    
    public SimonI2KalibrationPhase(Session session)
      : base(session)
    { }


    public SimonI2KalibrationPhase()
    { }

    public SimonI2KalibrationPhase(ByteArray structure)
    {
      fromByteArray(structure);
    }

    public SimonI2KalibrationPhase(ByteArray structure, Session session) : base(session)
    {
      fromByteArray(structure);
    }

    public void SetInput(float i1, float i2, float i3, float i4)
    {
      Input[0] = i1;
      Input[1] = i2;
      Input[2] = i3;
      Input[3] = i4;
    }

    public void SetTolerance(float i1, float i2, float i3, float i4)
    {
      InputTol[0] = i1;
      InputTol[1] = i2;
      InputTol[2] = i3;
      InputTol[3] = i4;
    }
    
    /// <summary>
    /// Only a length of exactly 65 selects the sample form, and in that form Faze through Values
    /// keep their previous contents. Casting the u16 to short makes large values read as signed, so
    /// 0xFFFF becomes -1.
    /// </summary>
    public override void fromByteArray(ByteArray structure)
    {
      if (structure.bytes.Length == 65)
      {
        Krok = structure.read_u8();
        for (int i = 0; i < 32; i++)
          Data[i] = (short)structure.read_u16_BE();
      }
      else
      {
        Krok = structure.read_u8();
        Faze = structure.read_u8();
        Mode = structure.read_u8();
        CMD = structure.read_u8();
        RQS = structure.read_u8();

        for (int i = 0; i < 4; i++)
          Input[i] = structure.read_float_be();
        for (int i = 0; i < 4; i++)
          InputTol[i] = structure.read_float_be();
        for (int i = 0; i < 4; i++)
          Values[i] = structure.read_float_be();
      }
    }
    /// <summary>
    /// Always writes the 53-byte command form, so Data is never sent back. Unlike the archive
    /// records, there is no leading zero byte and no genCrc call.
    /// </summary>
    public override ByteArray toByteArray()
    {
      ByteArray bs = new ByteArray((ushort)53);

      bs.counter = 0;
      bs.append_u8(Krok);
      bs.append_u8(Faze);
      bs.append_u8(Mode);
      bs.append_u8(CMD);
      bs.append_u8(RQS);
      for (int i = 0; i < 4; i++)
        bs.append_float_be(Input[i]);
      for (int i = 0; i < 4; i++)
        bs.append_float_be(InputTol[i]);
      for (int i = 0; i < 4; i++)
        bs.append_float_be(Values[i]);

      return bs;
    }
  }
}
