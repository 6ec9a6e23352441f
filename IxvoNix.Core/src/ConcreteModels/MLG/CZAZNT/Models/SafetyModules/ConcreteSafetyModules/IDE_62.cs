/*
 * Maps a safety function with seven track input bindings, an action delay and control flags to and
 * from a list of raw byte blocks. Translate(raw) reads the identifiers and control word from block
 * 0, the binding module and track bytes from block 1, and the delay from block 4. Translate()
 * writes the same fields back into a deep copy of Basis, or into a fresh basis when none is set.
 * The binding list is built once in the constructor, and both directions walk it by its count.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;
  using global::Common.Library;
  using Interfaces;
  using Newtonsoft.Json;

  public class IDE_62 : SafetyModuleBase, IHasTrackBindings
  {
    private float actionDelay;
    /// <summary>
    /// Starts true, so a new instance has the block-after-action flag set until Translate(raw)
    /// loads bit 3 of the control word.
    /// </summary>
    private bool blockAfterAction = true;
    private ushort actionLogic;
    private IReadOnlyList<InputOutputBinding> trackBindings;

    /// <summary>
    /// Builds exactly seven bindings, labelled with 1-based indexes. Both Translate methods use
    /// this count to walk 14 bytes of block 1 and bits 0–6 of the negation word.
    /// </summary>
    [JsonConstructor]
    public IDE_62()
    {
      FunctionIdentificator = 37;

      List<InputOutputBinding> trackBindingsTemp = new List<InputOutputBinding>();
      for (int i = 0; i < 7; i++)
      {
        trackBindingsTemp.Add(new InputOutputBinding($"Wejście {i + 1}"));
      }
      TrackBindings = trackBindingsTemp.AsReadOnly();
    }

    public float ActionDelay
    {
      get
      {
        return actionDelay;
      }

      set
      {
        SetProperty(ref actionDelay, value);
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

    public ushort ActionLogic
    {
      get
      {
        return actionLogic;
      }
      set
      {
        SetProperty(ref actionLogic, value);
      }
    }

    /// <summary>
    /// Left out of JSON, so a deserialized instance keeps the seven fresh bindings made by the
    /// constructor.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<InputOutputBinding> TrackBindings
    {
      get
      {
        return trackBindings;
      }
      set
      {
        SetProperty(ref trackBindings, value);
      }
    }

    /// <summary>
    /// Updates the existing binding objects in place rather than replacing the list.
    /// </summary>
    public override void Translate(List<byte[]> raw)
    {
      base.Translate(raw);
      this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
      this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
      this.FunctionIndex = Translator.ToUInt16(raw[0], 5);
      ushort tempControlBits = Translator.ToUInt16(raw[0], 7);
      this.IsUserVisible = BitUtils.IsBitSet(tempControlBits, 0);
      this.IsEnabled = BitUtils.IsBitSet(tempControlBits, 1);
      this.ActionType = (ushort)(BitUtils.IsBitSet(tempControlBits, 2) ? 1 : 0);
      this.BlockAfterAction = BitUtils.IsBitSet(tempControlBits, 3);
      // Bit 2 becomes ActionType 1 or 0, so any nonzero ActionType written by Translate() reads
      // back as 1.
      this.ActionLogic = (ushort)BitUtils.TakeBits(tempControlBits, 10, 12);

      ushort tempTrackBindingsControlBits = Translator.ToUInt16(raw[0], 9);
      // Step i walks byte pairs (1,2), (3,4) … (13,14) of block 1, and i/2 is the binding index
      // and its negation bit.
      for (int i = 0; i < 2 * this.TrackBindings.Count; i += 2)
      {
        // Stored modules are offset by 8: byte 11 gives module 3, and byte 5 gives -3, which is
        // clamped to 0.
        TrackBindings[i / 2].Module = (byte)MathUtils.LimitToRange(raw[1][1 + i] - 8, 0, 255);
        TrackBindings[i / 2].Track = raw[1][i + 2];
        TrackBindings[i / 2].Negation = BitUtils.IsBitSet(tempTrackBindingsControlBits, i / 2);
      }

      this.ActionDelay = Translator.ToFloat(raw[4], 5, Endianness.BigEndian);
    }

    public override List<byte[]> Translate()
    {
      // Starting from a copy of the basis keeps every byte this class does not set, including
      // unused control bits.
      List<byte[]> raw = Basis == null ? CreateNewBasis() : Basis.DeepClone();
      Translator.InsertUInt16(this.ModuleIdentificator, raw[0], 1);
      Translator.InsertUInt16(this.FunctionIdentificator, raw[0], 3);
      Translator.InsertUInt16(this.FunctionIndex, raw[0], 5);

      ushort tempControlBits = Translator.ToUInt16(raw[0], 7);
      tempControlBits.ToggleBit(0, this.IsUserVisible);
      tempControlBits.ToggleBit(1, this.IsEnabled);
      tempControlBits.ToggleBit(2, this.ActionType > 0);
      tempControlBits.ToggleBit(3, this.BlockAfterAction);
      // Only the low two bits of ActionLogic are stored, at bits 10–11: 6 & 3 = 2, shifted gives
      // 0x0800.
      tempControlBits.CopyBits((ushort)((this.ActionLogic & 3) << 10), 10, 2);

      Translator.InsertUInt16(tempControlBits, raw[0], 7);

      ushort tempTrackBindingsControlBits = Translator.ToUInt16(raw[0], 9);

      for (int i = 0; i < 2 * this.TrackBindings.Count; i += 2)
      {
        // For seven bindings i/16 is always 0, so this writes to block 1. Module 3 is stored as
        // 11, and module 0 is stored as 0 rather than 8.
        raw[i / 16 + 1][i + 1] = (byte)(TrackBindings[i / 2].Module > 0 ? MathUtils.LimitToRange(TrackBindings[i / 2].Module + 8, 0, 255) : 0);
        raw[i / 16 + 1][i + 2] = TrackBindings[i / 2].Track;
        tempTrackBindingsControlBits.ToggleBit(i / 2, TrackBindings[i / 2].Negation);
      }

      Translator.InsertUInt16(tempTrackBindingsControlBits, raw[0], 9);

      Translator.InsertFloat(this.ActionDelay, raw[4], 5, Endianness.BigEndian);
      return raw;
    }
  }
}
