/*
 * Converts a second protection function's settings between raw byte blocks and properties, using
 * the same pattern. Translate(raw) decodes the identifiers, a configuration word, six input
 * bindings and two floats, and it needs at least six blocks. Translate() writes the same fields
 * onto a clone of Basis, or onto a fresh basis when Basis is null. The configuration word at
 * raw[0] offset 7 holds visibility, enablement, the action type, the block-after-action flag and a
 * two-bit criterion.
 */
using Common.Library;
using static Common.Library.Translator;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_VAMP : SafetyModuleBase, Interfaces.IHasTrackBindings
    {
        private int criterium;
        public int Criterium
        {
            get => criterium;
            set => SetProperty(ref criterium, value);
        }
        private float minimumStartingCurrent;
        public float MinimumStartingCurrent
        {
            get => minimumStartingCurrent;
            set => SetProperty(ref minimumStartingCurrent, value);
        }
        private float startingVoltage;
        public float StartingVoltage
        {
            get => startingVoltage;
            set => SetProperty(ref startingVoltage, value);
        }
        /// <summary>
        /// Defaults to true, so an instance that is never decoded writes bit 3 set.
        /// </summary>
        private bool blockAfterAction = true;
        public bool BlockAfterAction 
        { get => blockAfterAction;
          set => SetProperty(ref blockAfterAction, value); }

        private IReadOnlyList<InputOutputBinding> trackBindings;
        [Newtonsoft.Json.JsonIgnore]
        public IReadOnlyList<InputOutputBinding> TrackBindings
        {
            get => trackBindings;
            set => SetProperty(ref trackBindings, value);
        }

        [Newtonsoft.Json.JsonConstructor]
        public IDE_VAMP() {
            FunctionIdentificator = 38;
            // Creates six bindings. Binding k uses raw[1] bytes 2k + 1 for the module and 2k + 2
            // for the track; for k = 5 these are bytes 11 and 12.
            TrackBindings = Enumerable.Range(0, 6).Select(i => new InputOutputBinding($"Wejście {i + 1}")).ToList().AsReadOnly();
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
            FunctionIndex = Translator.ToUInt16(raw[0], 5);
            var conf = Translator.ToUInt16(raw[0], 7);
            IsUserVisible = conf.IsBitSet(0);
            IsEnabled = conf.IsBitSet(1);
            // Any ActionType above 0 is written as bit 8 set, and decoding yields only 1 or 0, so
            // an ActionType of 2 reads back as 1.
            ActionType = conf.IsBitSet(8) ? (ushort)1 : (ushort)0;
            BlockAfterAction = conf.IsBitSet(3);
            Criterium = conf.TakeBits(14, 16);
            for (int i = 0; i < TrackBindings.Count * 2; i+=2)
            {
                // The stored module byte is offset by 8: the code subtracts 8 and limits the
                // result to 0 to 255 before the byte cast. A stored 11 reads as module 3.
                TrackBindings[i / 2].Module = (byte) (raw[1][1 + i] - 8).LimitToRange(0, 255);
                TrackBindings[i / 2].Track = raw[1][i + 2];
            }
            StartingVoltage = Translator.ToFloat(raw[4], 13);
            MinimumStartingCurrent = Translator.ToFloat(raw[5], 1);
        }

        public override List<byte[]> Translate()
        {
            var res = Basis == null ? CreateNewBasis() : Cloner.DeepClone(Basis);
            Translator.InsertUInt16(ModuleIdentificator, res[0], 1);
            Translator.InsertUInt16(FunctionIdentificator, res[0], 3);
            Translator.InsertUInt16(FunctionIndex, res[0], 5);
            var conf = Translator.ToUInt16(res[0], 7);
            BitUtils.ToggleBit(ref conf, 0, IsUserVisible);
            BitUtils.ToggleBit(ref conf, 1, IsEnabled);
            BitUtils.ToggleBit(ref conf, 8, ActionType > 0);
            BitUtils.ToggleBit(ref conf, 3, BlockAfterAction);
            // Only the two low bits of Criterium are kept. For example, Criterium 5 (binary 101)
            // becomes 1, shifts to 0x4000, and is copied into bits 14 and 15.
            BitUtils.CopyBits(ref conf, (ushort)((Criterium & 0b11) << 14), 14, 2);
            Translator.InsertUInt16(conf, res[0], 7);
            for (int i = 0; i < TrackBindings.Count * 2; i+=2)
            {
                // Module 0 is written as 0 rather than 8, so an unbound input stays 0; module 3 is
                // written as 11.
                res[1][i + 1] = (byte)(TrackBindings[i / 2].Module > 0 ? (TrackBindings[i / 2].Module + 8).LimitToRange(0, 255) : 0);
                res[1][i + 2] = TrackBindings[i / 2].Track;
            }
            Translator.InsertFloat(StartingVoltage, res[4], 13);
            Translator.InsertFloat(MinimumStartingCurrent, res[5], 1);
            return res;
        }
    }
}
