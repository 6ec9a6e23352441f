/*
 * Maps a safety function that holds regeneration time, allowed cold and warm starts, maximum start
 * time, one unblock input and control flags to and from raw byte blocks. Translate(raw) fills the
 * properties from blocks 0, 3 and 4. Translate() writes them back into a deep copy of Basis, or
 * into a new basis, so bytes it does not touch keep their basis values. The start counts are kept
 * and stored as big-endian floats, not integers.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;
  using global::Common.Library;

  public class IDE_66 : SafetyModuleBase
  {
    private float regenerationTime;
    private float allowedColdStarts;
    private float allowedWarmStarts;
    private float maxStartTime;
    /// <summary>
    /// Defaults to true until bit 3 of the control word is read.
    /// </summary>
    private bool blockAfterAction = true;
    private InputOutputBinding unblockTriggerInput;

    /// <summary>
    /// Creates the unblock binding that both Translate methods read and write. They assume it is
    /// not null.
    /// </summary>
    public IDE_66()
    {
      FunctionIdentificator = 17;
      UnblockTriggerInput = new InputOutputBinding("Odblokowanie załączenia przed upływem czasu regeneracji");
    }

    public float RegenerationTime
    {
      get
      {
        return regenerationTime;
      }

      set
      {
        SetProperty(ref regenerationTime, value);
      }
    }

    public float AllowedColdStarts
    {
      get
      {
        return allowedColdStarts;
      }

      set
      {
        SetProperty(ref allowedColdStarts, value);
      }
    }

    public float AllowedWarmStarts
    {
      get
      {
        return allowedWarmStarts;
      }

      set
      {
        SetProperty(ref allowedWarmStarts, value);
      }
    }

    public float MaxStartTime
    {
      get
      {
        return maxStartTime;
      }

      set
      {
        SetProperty(ref maxStartTime, value);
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

    public InputOutputBinding UnblockTriggerInput
    {
      get
      {
        return unblockTriggerInput;
      }
      set
      {
        SetProperty(ref unblockTriggerInput, value);
      }
    }

    /// <summary>
    /// Reads fields in a different order than Translate() writes them. Each field has its own
    /// offset, so the order has no effect.
    /// </summary>
    public override void Translate(List<byte[]> raw)
    {
      base.Translate(raw);
      this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
      this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
      this.FunctionIndex = Translator.ToUInt16(raw[0], 5);

      // Module and track are single bytes at block 0 offsets 11 and 12, copied without any offset
      // or clamping.
      this.UnblockTriggerInput.Module = raw[0][11];
      this.UnblockTriggerInput.Track = raw[0][12];
      // Layout in block 3: offset 5 maximum start time, 9 regeneration time, 13 cold starts. Warm
      // starts continue in block 4 at offset 1.
      this.RegenerationTime = Translator.ToFloat(raw[3], 9, Endianness.BigEndian);
      this.AllowedColdStarts = Translator.ToFloat(raw[3], 13, Endianness.BigEndian);
      this.AllowedWarmStarts = Translator.ToFloat(raw[4], 1, Endianness.BigEndian);
      this.MaxStartTime = Translator.ToFloat(raw[3], 5, Endianness.BigEndian);
      ushort tempControlBits = Translator.ToUInt16(raw[0], 7);
      this.IsUserVisible = BitUtils.IsBitSet(tempControlBits, 0);
      this.IsEnabled = BitUtils.IsBitSet(tempControlBits, 1);
      this.ActionType = (ushort)(BitUtils.IsBitSet(tempControlBits, 2) ? 1 : 0);
      // Bit 2 maps to ActionType 1 or 0, and Translate() sets it for any ActionType above 0.
      this.BlockAfterAction = BitUtils.IsBitSet(tempControlBits, 3);
    }

    public override List<byte[]> Translate()
    {
      // Copying the basis keeps bytes and control bits that this class never sets.
      List<byte[]> raw = Basis == null ? CreateNewBasis() : Basis.DeepClone();
      Translator.InsertUInt16(this.ModuleIdentificator, raw[0], 1);
      Translator.InsertUInt16(this.FunctionIdentificator, raw[0], 3);
      Translator.InsertUInt16(this.FunctionIndex, raw[0], 5);

      raw[0][11] = this.UnblockTriggerInput.Module;
      raw[0][12] = this.UnblockTriggerInput.Track;

      // Reads the current control word first so that only bits 0–3 change and the other bits stay
      // as they were.
      ushort tempControlBits = Translator.ToUInt16(raw[0], 7);
      tempControlBits.ToggleBit(0, this.IsUserVisible);
      tempControlBits.ToggleBit(1, this.IsEnabled);
      tempControlBits.ToggleBit(2, this.ActionType > 0);
      tempControlBits.ToggleBit(3, this.BlockAfterAction);

      Translator.InsertUInt16(tempControlBits, raw[0], 7);

      // Each float is written at the same block and offset it is read from, so a read followed by
      // a write round-trips.
      Translator.InsertFloat(this.RegenerationTime, raw[3], 9, Endianness.BigEndian);
      Translator.InsertFloat(this.AllowedColdStarts, raw[3], 13, Endianness.BigEndian);
      Translator.InsertFloat(this.AllowedWarmStarts, raw[4], 1, Endianness.BigEndian);
      Translator.InsertFloat(this.MaxStartTime, raw[3], 5, Endianness.BigEndian);
      return raw;
    }
  }
}
