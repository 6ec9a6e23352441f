/*
 * Holds one set of function settings as properties that all assign through SetProperty. It keeps a
 * header, a direction and a type from the CZAZNT enums, plus twelve unsigned 16-bit values:
 * blockade, signalization and cutoff action levels and return parameters, two cutoff times, two
 * track masks, and a minuend/subtrahend pair. The class only stores these values. It checks no
 * ranges and no relation between fields, so each ushort field accepts anything from 0 to 65535.
 */
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    public class RtdFunctionSet : ObservableModel
    {
        private string header;
        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        private FUNCTION_DIRECTION functionDirection;
        public FUNCTION_DIRECTION FunctionDirection
        {
            get => functionDirection;
            set => SetProperty(ref functionDirection, value);
        }

        private ushort blockadeActionLevel;
        public ushort BlockadeActionLevel
        {
            get => blockadeActionLevel;
            set => SetProperty(ref blockadeActionLevel, value);
        }

        private ushort blockadeReturnParameter;
        public ushort BlockadeReturnParameter
        {
            get => blockadeReturnParameter;
            set => SetProperty(ref blockadeReturnParameter, value);
        }

        private ushort signalizationActionLevel;
        public ushort SignalizationActionLevel
        {
            get => signalizationActionLevel;
            set => SetProperty(ref signalizationActionLevel, value);
        }

        private ushort signalizationReturnParameter;
        public ushort SignalizationReturnParameter
        {
            get => signalizationReturnParameter;
            set => SetProperty(ref signalizationReturnParameter, value);
        }

        private ushort cutoffActionLevel;
        public ushort CutoffActionLevel
        {
            get => cutoffActionLevel;
            set => SetProperty(ref cutoffActionLevel, value);
        }

        private ushort cutoffReturnParameter;
        public ushort CutoffReturnParameter
        {
            get => cutoffReturnParameter;
            set => SetProperty(ref cutoffReturnParameter, value);
        }

        private ushort cutoffReturnDelayTime;
        public ushort CutoffReturnDelayTime
        {
            get => cutoffReturnDelayTime;
            set => SetProperty(ref cutoffReturnDelayTime, value);
        }

        private ushort cutoffStopTime;
        public ushort CutoffStopTime
        {
            get => cutoffStopTime;
            set => SetProperty(ref cutoffStopTime, value);
        }

        /// <summary>
        /// Both track masks are kept as whole 16-bit words, and this class never reads, combines or
        /// tests their individual bits.
        /// </summary>
        private ushort tracksAndMask;
        public ushort TracksAndMask
        {
            get => tracksAndMask;
            set => SetProperty(ref tracksAndMask, value);
        }

        private ushort tracksOrMask;
        public ushort TracksOrMask
        {
            get => tracksOrMask;
            set => SetProperty(ref tracksOrMask, value);
        }

        /// <summary>
        /// Minuend and Subtrahend are only stored and no difference is computed here, so a
        /// Subtrahend larger than Minuend is accepted as is.
        /// </summary>
        private ushort minuend;
        public ushort Minuend
        {
            get => minuend;
            set => SetProperty(ref minuend, value);
        }

        private ushort subtrahend;
        public ushort Subtrahend
        {
            get => subtrahend;
            set => SetProperty(ref subtrahend, value);
        }

        private FUNCTION_TYPE functionType;
        public FUNCTION_TYPE FunctionType
        {
            get => functionType;
            set => SetProperty(ref functionType, value);
        }

        /// <summary>
        /// Only Header is assigned. Every ushort starts at 0, and FunctionDirection and
        /// FunctionType start at their enum's zero value until set.
        /// </summary>
        public RtdFunctionSet(string header)
        {
            Header = header;
        }
    }
}
