/*
 * Maps a directional overcurrent-style safety function to and from raw byte blocks: criterion,
 * phase count, current, timing and angle settings, plus a dense control word of flags.
 * Translate(raw) reads block 0 for identifiers, criterion, phase count and flags, and blocks 2, 4
 * and 5 for big-endian floats. Translate() writes the same layout into a deep copy of Basis, or
 * into a new basis. Angles are kept as integers but stored as floats, and several ushort
 * properties are stored as single bits. Values written out therefore read back changed when they
 * are out of range.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;
  using global::Common.Library;

  public class IDE_67 : SafetyModuleBase
  {
    private ushort minimumNumberOfEnergizedPhases;
    private ushort criterium;
    private float startingCurrent;
    private float reversionFactor;
    private float actionTime;
    private bool coldStartValueRaise;
    private bool magnetisingCurrentBlockade;
    private float blockadeFeFactor;
    private ushort blockadeFeType;
    private ushort directBlockade;
    private ushort directBlockadeDirection;
    private short maxSensitivityAngle;
    private ushort allowedMarginAngle;
    private ushort undefinedAngleAction;
    private bool voltageMemoryBlockade;
    /// <summary>
    /// True by default until bit 3 of the control word is loaded.
    /// </summary>
    private bool blockAfterAction = true;

    /// <summary>
    /// Sets the default function identifier, which Translate(raw) later replaces with the value
    /// from block 0 offset 3.
    /// </summary>
    public IDE_67()
    {
      FunctionIdentificator = 4;
    }

    public ushort MinimumNumberOfEnergizedPhases
    {
      get
      {
        return minimumNumberOfEnergizedPhases;
      }

      set
      {
        SetProperty(ref minimumNumberOfEnergizedPhases, value);
      }
    }

    public ushort Criterium
    {
      get
      {
        return criterium;
      }

      set
      {
        SetProperty(ref criterium, value);
      }
    }

    public float StartingCurrent
    {
      get
      {
        return startingCurrent;
      }

      set
      {
        SetProperty(ref startingCurrent, value);
      }
    }

    public float ReversionFactor
    {
      get
      {
        return reversionFactor;
      }

      set
      {
        SetProperty(ref reversionFactor, value);
      }
    }

    public float ActionTime
    {
      get
      {
        return actionTime;
      }

      set
      {
        SetProperty(ref actionTime, value);
      }
    }

    public bool ColdStartValueRaise
    {
      get
      {
        return coldStartValueRaise;
      }

      set
      {
        SetProperty(ref coldStartValueRaise, value);
      }
    }

    public bool MagnetisingCurrentBlockade
    {
      get
      {
        return magnetisingCurrentBlockade;
      }
      set
      {
        SetProperty(ref magnetisingCurrentBlockade, value);
      }
    }

    public float BlockadeFeFactor
    {
      get
      {
        return blockadeFeFactor;
      }

      set
      {
        SetProperty(ref blockadeFeFactor, value);
      }
    }

    public ushort BlockadeFeType
    {
      get
      {
        return blockadeFeType;
      }

      set
      {
        SetProperty(ref blockadeFeType, value);
      }
    }

    public ushort DirectBlockade
    {
      get
      {
        return directBlockade;
      }

      set
      {
        SetProperty(ref directBlockade, value);
      }
    }

    public ushort DirectBlockadeDirection
    {
      get
      {
        return directBlockadeDirection;
      }

      set
      {
        SetProperty(ref directBlockadeDirection, value);
      }
    }

    public short MaxSensitivityAngle
    {
      get
      {
        return maxSensitivityAngle;
      }

      set
      {
        SetProperty(ref maxSensitivityAngle, value);
      }
    }

    public ushort AllowedMarginAngle
    {
      get
      {
        return allowedMarginAngle;
      }

      set
      {
        SetProperty(ref allowedMarginAngle, value);
      }
    }

    public ushort UndefinedAngleAction
    {
      get
      {
        return undefinedAngleAction;
      }
      set
      {
        SetProperty(ref undefinedAngleAction, value);
      }
    }

    public bool VoltageMemoryBlockade
    {
      get
      {
        return voltageMemoryBlockade;
      }
      set
      {
        SetProperty(ref voltageMemoryBlockade, value);
      }
    }

    public bool BlockAfterAction
    {
      get
      {
        return blockAfterAction;
      }
      set
      {
        SetProperty(ref blockAfterAction, value);
      }
    }

    public override void Translate(List<byte[]> raw)
    {
      base.Translate(raw);
      this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
      this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
      this.FunctionIndex = Translator.ToUInt16(raw[0], 5);

      // The stored criterion is one-based and clamped: raw 3 gives 2, raw 0 gives -1 and then 0
      // (written back as 1), and raw 100 gives 64.
      this.Criterium = Convert.ToUInt16(MathUtils.LimitToRange(Translator.ToUInt16(raw[0], 9) - 1, 0, 64));
      // One byte only; Translate() keeps just the low byte of the property.
      this.MinimumNumberOfEnergizedPhases = raw[0][12];
      this.StartingCurrent = Translator.ToFloat(raw[2], 9, Endianness.BigEndian);
      this.ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.BigEndian);
      this.ActionTime = Translator.ToFloat(raw[2], 13, Endianness.BigEndian);
      this.BlockadeFeFactor = Translator.ToFloat(raw[4], 9, Endianness.BigEndian);
      // Math.Round with zero digits rounds midpoints to even, so 44.6 gives 45 and -30.5 gives
      // -30.
      this.MaxSensitivityAngle = (short)Math.Round(Translator.ToFloat(raw[4], 13, Endianness.BigEndian), 0);
      this.AllowedMarginAngle = (ushort)Math.Round(Translator.ToFloat(raw[5], 1, Endianness.BigEndian), 0);
      // Bit layout: 0 visible, 1 enabled, 2 action type, 3 block after action, 4 cold start raise,
      // 6 magnetising blockade, 7 Fe blockade type, 8–9 direct blockade, 10 direction, 11
      // undefined angle action, 12 voltage memory blockade. Bit 5 and bits 13–15 are not mapped.
      ushort tempControlBits = Translator.ToUInt16(raw[0], 7);
      this.IsUserVisible = BitUtils.IsBitSet(tempControlBits, 0);
      this.IsEnabled = BitUtils.IsBitSet(tempControlBits, 1);
      this.ActionType = (ushort)(BitUtils.IsBitSet(tempControlBits, 2) ? 1 : 0);
      this.BlockAfterAction = BitUtils.IsBitSet(tempControlBits, 3);
      this.ColdStartValueRaise = BitUtils.IsBitSet(tempControlBits, 4);
      this.MagnetisingCurrentBlockade = BitUtils.IsBitSet(tempControlBits, 6);
      this.BlockadeFeType = (ushort)(BitUtils.IsBitSet(tempControlBits, 7) ? 1 : 0);
      // Direct blockade is the only two-bit field here. The other ushort flags come from single
      // bits and so read as 0 or 1.
      this.DirectBlockade = (ushort)BitUtils.TakeBits(tempControlBits, 8, 10);
      this.DirectBlockadeDirection = (ushort)(BitUtils.IsBitSet(tempControlBits, 10) ? 1 : 0);
      this.UndefinedAngleAction = (ushort)(BitUtils.IsBitSet(tempControlBits, 11) ? 1 : 0);
      this.VoltageMemoryBlockade = BitUtils.IsBitSet(tempControlBits, 12);
    }

    public override List<byte[]> Translate()
    {
      // Copying the basis keeps the unmapped control bits and any bytes not written below.
      List<byte[]> raw = Basis == null ? CreateNewBasis() : Basis.DeepClone();
      Translator.InsertUInt16(this.ModuleIdentificator, raw[0], 1);
      Translator.InsertUInt16(this.FunctionIdentificator, raw[0], 3);
      Translator.InsertUInt16(this.FunctionIndex, raw[0], 5);

      // Adds back the one removed on read, so Criterium 2 is stored as 3.
      Translator.InsertUInt16((ushort)(this.Criterium + 1), raw[0], 9);
      raw[0][12] = (byte)this.MinimumNumberOfEnergizedPhases;

      // Updates the current control word so that only the mapped bits change.
      ushort tempControlBits = Translator.ToUInt16(raw[0], 7);
      tempControlBits.ToggleBit(0, this.IsUserVisible);
      tempControlBits.ToggleBit(1, this.IsEnabled);
      tempControlBits.ToggleBit(2, this.ActionType > 0);
      tempControlBits.ToggleBit(3, this.BlockAfterAction);
      tempControlBits.ToggleBit(4, this.ColdStartValueRaise);
      tempControlBits.ToggleBit(6, this.MagnetisingCurrentBlockade);
      tempControlBits.ToggleBit(7, this.BlockadeFeType > 0);
      // Masks to two bits before shifting into bits 8–9: DirectBlockade 5 stores 1, as 0x0100.
      tempControlBits.CopyBits((ushort)((this.DirectBlockade & 3) << 8), 8, 2);
      // Single-bit fields are set for any value above 0, so 2 is stored and read back as 1.
      tempControlBits.ToggleBit(10, this.DirectBlockadeDirection > 0);
      tempControlBits.ToggleBit(11, this.UndefinedAngleAction > 0);
      tempControlBits.ToggleBit(12, this.VoltageMemoryBlockade);

      Translator.InsertUInt16(tempControlBits, raw[0], 7);

      Translator.InsertFloat(this.StartingCurrent, raw[2], 9, Endianness.BigEndian);
      Translator.InsertFloat(this.ActionTime, raw[2], 13, Endianness.BigEndian);
      Translator.InsertFloat(this.BlockadeFeFactor, raw[4], 9, Endianness.BigEndian);
      // The integer angles are widened to float for storage. Reading them back rounds them again,
      // so whole values round-trip unchanged.
      Translator.InsertFloat(this.MaxSensitivityAngle, raw[4], 13, Endianness.BigEndian);
      Translator.InsertFloat(this.AllowedMarginAngle, raw[5], 1, Endianness.BigEndian);
      Translator.InsertFloat(this.ReversionFactor, raw[5], 5, Endianness.BigEndian);

      return raw;
    }
  }
}
