/*
 * Converts a device setup of eight tracks, four serial ports and two extra text fields to and from
 * a list of byte pages. Initialize builds the default state. Translate() deep-copies Basis and
 * writes port divisors, per-track values and labels into it. Translate(raw) runs the base handling
 * and then decodes the same positions back into the properties. Both directions share one layout:
 * track i uses bytes 2i+1 and 2i+2 of each numbered page, and labels take page pairs starting at
 * NumConfigurationHalfPages. Absolute is never read from the pages, so it must be set before
 * alarms are decoded.
 */
using Common.Library;
using Common.Library.Attributes;

using Newtonsoft.Json;

using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.NAD
{
  public class NAD_Model : ConfigurationObject, IHasTracks
  {
    #region Properties
    /// <summary>
    /// Initialize fills this with eight tracks, and both Translate methods use a fixed count of
    /// eight for labels, so it needs at least eight entries.
    /// </summary>
    private List<Track> tracks;
    public List<Track> Tracks
    {
      get => tracks;
      set => SetProperty(ref tracks, value);
    }


    /// <summary>
    /// Two free-text labels stored after the track labels; both Translate methods index entries 0
    /// and 1.
    /// </summary>
    private List<string> fieldsHeaders;
    public List<string> FieldsHeaders
    {
      get => fieldsHeaders;
      set => SetProperty(ref fieldsHeaders, value);
    }


    /// <summary>
    /// Baud rates of the four ports; each is written as a 16-bit divisor on page 14 starting at
    /// byte 4i+1.
    /// </summary>
    private List<PrimitiveTypeBindingHelper<int>> portsBitRates;
    public List<PrimitiveTypeBindingHelper<int>> PortsBitRates
    {
      get => portsBitRates;
      set => SetProperty(ref portsBitRates, value);
    }
    #endregion

    #region Constructors
    [JsonConstructor]
    private NAD_Model() : base() { }

    public NAD_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
    #endregion

    #region Methods
    public override void Initialize()
    {
      base.Initialize();
      ServiceStrategy = new StandardServiceStrategy();

      // Two empty strings, so the label loops in both Translate methods can index FieldsHeaders[0]
      // and [1].
      FieldsHeaders = new List<string> { string.Empty, string.Empty };
      PortsBitRates = new List<PrimitiveTypeBindingHelper<int>>
      {
        new PrimitiveTypeBindingHelper<int>(115200),
        new PrimitiveTypeBindingHelper<int>(115200),
        new PrimitiveTypeBindingHelper<int>(115200),
        new PrimitiveTypeBindingHelper<int>(115200)
      };

      int trackCount = 8;
      Tracks = new List<Track>();
      // i runs 1, 3, ..., 15, which gives names Piny 1-2 through Piny 15-16 and, by integer
      // division, addresses (i/2)+1 = 1 through 8.
      for (int i = 1; i <= trackCount * 2; i = i + 2)
      {
        Tracks.Add(new Track(this, "Piny " + i + "-" + (i + 1), Convert.ToByte((i / 2) + 1)));
      }
    }

    /// <summary>
    /// Builds a new list, so adding or removing items in the result leaves Tracks unchanged.
    /// </summary>
    public List<TrackBase> GetTracks() => Tracks.Cast<TrackBase>().ToList();

    public int GetAddress()
    {
      return Address;
    }
    #endregion

    #region Overrides
    public override List<byte[]> Translate()
    {
      // Works on a deep copy so Basis stays the unchanged template for later calls.
      var setupData = Cloner.DeepClone(Basis);

      // Page 14 is rebuilt from zeros, so bytes Basis held on that page are not kept; 22 bytes
      // covers the last divisor at bytes 13-14.
      setupData[14] = new byte[22];
      // Divisor = 1e8/(rate+7) - 1, clamped to 7..65535 and rounded by Convert.ToUInt16. For
      // 115200, 1e8/115207 ≈ 868.003, minus 1 gives 867, written big-endian; Translate(raw) turns
      // 867 back into 115200.
      for (var i = 0; i < PortsBitRates.Count; i++)
        Translator.InsertUInt16(Convert.ToUInt16(MathUtils.LimitToRange(Convert.ToDouble(1E+08F / (PortsBitRates[i].Prop + 7) - 1), 7, 65535)), setupData[14], 4 * i + 1, Endianness.BigEndian);

      for (var i = 0; i < Tracks.Count; i++)
      {
        Translator.InsertUInt16(Tracks[i].Calibration, setupData[0], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].PrimaryRatio, setupData[1], i * 2 + 1);

        // A 5 A secondary sets bit 7 of byte 2i+2, which Translate(raw) reads as bit 15 of a
        // little-endian word. It runs after PrimaryRatio is written, so that write does not clear
        // the flag.
        BitUtils.ToggleBit(ref setupData[1][(i * 2) + 2], 7, Tracks[i].SecondaryRatio == Track.SecondaryRatioValues.FiveAmpers);

        // Flag j is bit j of byte 2i+2 on page 2; the eight flags fill that byte.
        for (var j = 0; j < Tracks[i].Flags.Count; j++)
          BitUtils.ToggleBit(ref setupData[2][(i * 2) + 2], j, Tracks[i].Flags[j].Prop);

        setupData[2][(i * 2) + 1] = Tracks[i].ScalePoint;

        // Pages 4 to 7 hold the four alarm levels, and j-4 selects AlarmLevels 0..3.
        for (var j = 4; j < 8; j++)
        {
          ushort alarmLevel = 0;
          if (Tracks[i].Absolute == false)
          {
            // Relative levels are percentages clamped to 1..200, and the clamped value is written
            // back to the track. They are stored as percent/100 × PrimaryRatio × 10, so 50 with
            // ratio 400 gives 2000.
            Tracks[i].AlarmLevels[j - 4].Prop = MathUtils.LimitToRange(Tracks[i].AlarmLevels[j - 4].Prop, 1, 200);
            alarmLevel = Convert.ToUInt16(MathUtils.LimitToRange(Tracks[i].AlarmLevels[j - 4].Prop / 100 * Tracks[i].PrimaryRatio * 10, 0, 65535));
          }
          else
          {
            // Absolute levels are stored in tenths, so 12.3 becomes 123. This branch has no clamp,
            // so Convert.ToUInt16 throws OverflowException for results above 65535 or below zero.
            alarmLevel = Convert.ToUInt16(Tracks[i].AlarmLevels[j - 4].Prop * 10);
          }
          Translator.InsertUInt16(alarmLevel, setupData[j], i * 2 + 1);
        }

        // The remaining 16-bit track values use the same 2i+1 offset on their own pages; page 3
        // and pages 12-13 hold the reserve values.
        Translator.InsertUInt16(Tracks[i].LineLength, setupData[8], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].Resistance, setupData[9], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].Reactance, setupData[10], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].Disturbance, setupData[11], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].ReserveValue3, setupData[3], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].ReserveValue12, setupData[12], i * 2 + 1);
        Translator.InsertUInt16(Tracks[i].ReserveValue13, setupData[13], i * 2 + 1);
      }

      // Each label takes a page pair: the model header uses NumConfigurationHalfPages and +1.
      // Track i uses +2(i+1) and the next page, so track 0 is at +2/+3 and track 7 at +16/+17. The
      // fields follow at +18/+19 and +20/+21.
      StandardLabelTranslator.TranslateCopy(Header, 16, 1, new byte[][] { setupData[NumConfigurationHalfPages], setupData[NumConfigurationHalfPages + 1] });
      // Uses a fixed count of 8, not Tracks.Count, so fewer than eight tracks throws
      // ArgumentOutOfRangeException.
      for (var i = 0; i < 8; i++)
        StandardLabelTranslator.TranslateCopy(Tracks[i].Header, 16, 1, new byte[][] { setupData[NumConfigurationHalfPages + 2 * (i + 1)], setupData[NumConfigurationHalfPages + 2 * (i + 1) + 1] });

      for (var i = 0; i < 2; i++)
        StandardLabelTranslator.TranslateCopy(FieldsHeaders[i], 16, 1, new byte[][] { setupData[NumConfigurationHalfPages + 16 + 2 * (i + 1)], setupData[NumConfigurationHalfPages + 16 + 2 * (i + 1) + 1] });

      return setupData;
    }

    public override void Translate(List<byte[]> raw)
    {
      base.Translate(raw);


      for (var i = 0; i < PortsBitRates.Count; i++)
      {
        // When both divisor bytes are 255, the port is treated as unset and falls back to 115200.
        if (raw[14][4 * i + 1] == 255 && raw[14][4 * i + 2] == 255)
        {
          PortsBitRates[i].Prop = 115200;
        }
        else
        {
          var value = Translator.ToUInt16(raw[14], 4 * i + 1, Endianness.BigEndian);
          // Inverts the writer's formula: 867 gives 1e8/868 ≈ 115207.4, which rounds to 115207;
          // minus 7 gives 115200.
          PortsBitRates[i].Prop = Convert.ToInt32(1E+08F / (value + 1)) - 7;
        }
      }

      for (var i = 0; i < Tracks.Count; i++)
      {
        Tracks[i].Calibration = Translator.ToUInt16(raw[0], i * 2 + 1, Endianness.LittleEndian);
        Tracks[i].WholeRatio = Translator.ToUInt16(raw[1], i * 2 + 1, Endianness.LittleEndian);
        // Bit 15 of the word carries the secondary flag, so it is masked off for PrimaryRatio and
        // mapped to OneAmper (0) or FiveAmpers (1).
        Tracks[i].PrimaryRatio = Convert.ToUInt16(Tracks[i].WholeRatio & ~(1 << 15));
        Tracks[i].SecondaryRatio = (Track.SecondaryRatioValues)(((Tracks[i].WholeRatio & (1 << 15)) > 0) ? 1 : 0);

        Tracks[i].ScalePoint = raw[2][i * 2 + 1];
        for (var j = 0; j < Tracks[i].Flags.Count; j++)
          Tracks[i].Flags[j].Prop = BitUtils.IsBitSet(raw[2][i * 2 + 2], j);

        // PrimaryRatio was decoded earlier in this loop, so relative alarms use the value just
        // read; Absolute comes from the track's current state.
        for (var j = 4; j < 8; j++)
        {
          // BitConverter uses the platform's byte order here, unlike the explicit little-endian
          // reads above.
          var value = BitConverter.ToUInt16(new byte[] { raw[j][i * 2 + 1], raw[j][i * 2 + 2] }, 0);
          if (Tracks[i].Absolute == false)
          {
            // Reverses the writer: 2000 with ratio 400 gives 2000/10/400×100 = 50 percent, which
            // is then clamped to 1..200.
            Tracks[i].AlarmLevels[j - 4].Prop = Convert.ToDouble(value / 10f / Tracks[i].PrimaryRatio * 100);
            Tracks[i].AlarmLevels[j - 4].Prop = MathUtils.LimitToRange(Tracks[i].AlarmLevels[j - 4].Prop, 1, 200);
          }
          else
          {
            // Converts tenths back to units, so 123 becomes 12.3.
            Tracks[i].AlarmLevels[j - 4].Prop = Convert.ToDouble(value / 10f);
          }
        }

        Tracks[i].LineLength = Translator.ToUInt16(raw[8], i * 2 + 1);
        Tracks[i].Resistance = Translator.ToUInt16(raw[9], i * 2 + 1);
        Tracks[i].Reactance = Translator.ToUInt16(raw[10], i * 2 + 1);
        Tracks[i].Disturbance = Translator.ToUInt16(raw[11], i * 2 + 1);
        Tracks[i].ReserveValue3 = Translator.ToUInt16(raw[3], i * 2 + 1);
        Tracks[i].ReserveValue12 = Translator.ToUInt16(raw[12], i * 2 + 1);
        Tracks[i].ReserveValue13 = Translator.ToUInt16(raw[13], i * 2 + 1);
      }

      // Reads the same page pairs that Translate() writes labels into.
      Header = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages], raw[NumConfigurationHalfPages + 1], 16, 1);
      for (var i = 0; i < 8; i++)
        Tracks[i].Header = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages + 2 * (i + 1)], raw[NumConfigurationHalfPages + 2 * (i + 1) + 1], 16, 1);

      for (var i = 0; i < 2; i++)
      {
        FieldsHeaders[i] = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages + 16 + 2 * (i + 1)], raw[NumConfigurationHalfPages + 16 + 2 * (i + 1) + 1], 16, 1);
      }
    }

    #endregion
  }

  /// <summary>
  /// Per-track settings of the NAD model, read and written by index in its Translate methods.
  /// </summary>
  public class Track : TrackBase, ICopyable
  {
    /// <summary>
    /// The values match bit 15 of the ratio word: 0 for 1 A and 1 for 5 A.
    /// </summary>
    public enum SecondaryRatioValues
    {
      [System.ComponentModel.Description("1 A")]
      OneAmper = 0,
      [System.ComponentModel.Description("5 A")]
      FiveAmpers = 1
    }

    #region Properties
    /// <summary>
    /// Raw ratio word as read, including the flag bit. Only Translate(raw) sets it; the writer
    /// encodes from PrimaryRatio and SecondaryRatio instead.
    /// </summary>
    private ushort wholeRatio;
    public ushort WholeRatio
    {
      get => wholeRatio;
      set => SetProperty(ref wholeRatio, value);
    }

    private ushort primaryRatio;
    [Copy]
    public ushort PrimaryRatio
    {
      get => primaryRatio;
      set => SetProperty(ref primaryRatio, value);
    }

    private SecondaryRatioValues secondaryRatio;
    [Copy]
    public SecondaryRatioValues SecondaryRatio
    {
      get => secondaryRatio;
      set => SetProperty(ref secondaryRatio, value);
    }


    private ushort calibration;
    public ushort Calibration
    {
      get => calibration;
      set => SetProperty(ref calibration, value);
    }


    private byte scalePoint;
    [Copy]
    public byte ScalePoint
    {
      get => scalePoint;
      set => SetProperty(ref scalePoint, value);
    }


    private ushort reserveValue3;
    public ushort ReserveValue3
    {
      get => reserveValue3;
      set => SetProperty(ref reserveValue3, value);
    }


    private ushort reserveValue12;
    public ushort ReserveValue12
    {
      get => reserveValue12;
      set => SetProperty(ref reserveValue12, value);
    }


    private ushort reserveValue13;
    public ushort ReserveValue13
    {
      get => reserveValue13;
      set => SetProperty(ref reserveValue13, value);
    }

    /// <summary>
    /// Defaults to true, so alarm levels are treated as absolute tenths unless changed. Neither
    /// Translate method stores this value in the pages.
    /// </summary>
    private bool absolute = true;
    public bool Absolute
    {
      get => absolute;
      set => SetProperty(ref absolute, value);
    }

    /// <summary>
    /// Four entries, one per alarm page 4-7.
    /// </summary>
    private List<PrimitiveTypeBindingHelper<double>> alarmLevels;
    [Copy]
    public List<PrimitiveTypeBindingHelper<double>> AlarmLevels
    {
      get => alarmLevels;
      set => SetProperty(ref alarmLevels, value);
    }

    /// <summary>
    /// Eight entries, one per bit of the flag byte on page 2.
    /// </summary>
    private List<PrimitiveTypeBindingHelper<bool>> flags;
    [Copy]
    public List<PrimitiveTypeBindingHelper<bool>> Flags
    {
      get => flags;
      set => SetProperty(ref flags, value);
    }

    private ushort lineLength;
    [Copy]
    public ushort LineLength
    {
      get => lineLength;
      set => SetProperty(ref lineLength, value);
    }

    private ushort resistance;
    [Copy]
    public ushort Resistance
    {
      get => resistance;
      set => SetProperty(ref resistance, value);
    }

    private ushort reactance;
    [Copy]
    public ushort Reactance
    {
      get => reactance;
      set => SetProperty(ref reactance, value);
    }

    private ushort disturbance;
    [Copy]
    public ushort Disturbance
    {
      get => disturbance;
      set => SetProperty(ref disturbance, value);
    }
    #endregion

    #region Constructors
    public Track(ConfigurationObject _parent, string _name, byte _address) : base(_parent, _name, _address)
    {
      // The sizes match the page layout: four alarm pages and eight bits in the flag byte.
      AlarmLevels = Enumerable.Range(0, 4).Select(x => new PrimitiveTypeBindingHelper<double>()).ToList();
      Flags = Enumerable.Range(0, 8).Select(x => new PrimitiveTypeBindingHelper<bool>()).ToList();
    }

    /// <summary>
    /// Creates no lists itself, so AlarmLevels and Flags stay null unless assigned.
    /// </summary>
    [JsonConstructor]
    protected Track() : base() { }
    #endregion

    #region Overrides

    [Copy]
    public System.Type Type => typeof(Track);

    [Copy]
    public System.Type ParentType => typeof(NAD_Model);

    #endregion
  }
}
