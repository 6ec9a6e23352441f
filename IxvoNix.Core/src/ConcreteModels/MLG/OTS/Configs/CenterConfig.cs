/*
 * Telephone center settings with an operator picked from a fixed list. Picking an operator copies
 * its number and prefix into the inherited phone fields.
 */
using Common.Library;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS.Configs
{
    public class CenterConfig : TeleConfigBase
    {
        private bool requiresPin;
        private ushort pinNumber;
        private byte interval;
        private OTS_MLG.OTS_SYNCHRONIZATION_TARGET synchronizationTarget;
        private Operator teleOperator;
        public bool RequiresPin { get => requiresPin; set => SetProperty(ref requiresPin, value); }
        public ushort PINNumber { get => pinNumber; set => SetProperty(ref pinNumber, value); }
        public byte Interval { get => interval; set => SetProperty(ref interval, value); }
        public OTS_MLG.OTS_SYNCHRONIZATION_TARGET SynchronizationTarget { get => synchronizationTarget; set => SetProperty(ref synchronizationTarget, value); }
        public Operator TeleOperator
        {
            get => teleOperator; set
            {
                // Copied before the operator is stored; a null operator sets both fields to 0.
                // Later edits to TelephoneNumber do not change the stored operator.
                TelephoneNumber = value?.Number ?? 0;
                PrefixNumber = value?.Prefix ?? 0;
                SetProperty(ref teleOperator, value);
            }
        }
        public Operator[] AvailableOperators { get; }

        public CenterConfig(string header, IEnumerable<Operator> operators)
        {
            Header = header;
            // The operators sequence is enumerated twice, for this array and for the first item.
            // An empty sequence leaves TeleOperator null and both numbers 0.
            AvailableOperators = operators.ToArray();
            TeleOperator = operators.FirstOrDefault();
        }
    }
}
