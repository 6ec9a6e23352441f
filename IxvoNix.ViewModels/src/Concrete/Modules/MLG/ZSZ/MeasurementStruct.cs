using System.Collections;
using System.Collections.ObjectModel;
using Common.Library;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ
{
    public class MeasurementStruct : ViewModelBase
    {
        #region Pola i właściwości
        private uint phaseOne;
       
        private uint phaseTwo;
       
        private uint phaseThree;
       
        private uint neutral;

        /// <summary>
        /// Pole nazwy obiektu
        /// </summary>
        private string name;

        /// <summary>
        /// Pole kryteriów pomiarowych. null - nie spełnia, false - ostrzeżenie, true - spełnia
        /// </summary>
        private ObservableCollection<bool?> criteria;

        /// <summary>
        /// Pole offsetu względem kolejnych bufforów [TW+], [UnL1], [UnL2], [UnL3], [Stan]
        /// </summary>
        private int offset;


        /// <summary>
        /// Pole na wartość wyjściową fazy pierwszej
        /// </summary>
        public uint PhaseOne
        {
            get => phaseOne;

            set => SetProperty(ref phaseOne, value);
        }
        /// <summary>
        /// Pole na wartość wyjściową fazy drugiej
        /// </summary>
        public uint PhaseTwo 
        {
            get => phaseTwo;
            set => SetProperty(ref phaseTwo, value);
        }
        /// <summary>
        /// Pole na wartość wyjściową fazy trzeciej
        /// </summary>
        public uint PhaseThree 
        {
            get => phaseThree;
            set => SetProperty(ref phaseThree, value);
        }
        /// <summary>
        /// Pole na wartość wyjściową przewodu neutralnego
        /// </summary>
        public uint Neutral 
        {
            get => neutral;
            set => SetProperty(ref neutral, value);
        }

            /// <summary>
        /// Pole właściwości nazwy.
        /// </summary>
        public string Name 
        {
            get => name;

            set => SetProperty(ref name, value);
        }
        /// <summary>
        /// Pole właściwości kolekcji kryteriów pomiarowych.
        /// </summary>
        public ObservableCollection<bool?> Criteria
        {
            get => criteria;

            set => SetProperty(ref criteria, value);
        }
        /// <summary>
        /// Pole właściwości offsetu dla buforów pomiarowych.
        /// </summary>
        public int Offset
        {
            get => offset;
            set => SetProperty(ref offset, value);
        }
        #endregion
        // Konstruktor parametryczny
        public MeasurementStruct(string _name)
        {
            Name = _name;
        }
        public void TranslateBuffers(System.Collections.Generic.List<byte[]> raw)
        {
            // Each record takes 4 bytes, after a single leading byte in every buffer. For Offset 2
            // the value is read from bytes 9..12, big-endian.
            int u32Offset = 4 * Offset + 1;
            PhaseOne =              raw[0].ToUInt32(u32Offset, Endianness.BigEndian);
            PhaseTwo =              raw[1].ToUInt32(u32Offset, Endianness.BigEndian);
            PhaseThree =            raw[2].ToUInt32(u32Offset, Endianness.BigEndian);
            Neutral =               raw[3].ToUInt32(u32Offset, Endianness.BigEndian);
            //State
            BitArray stateBits = new BitArray(new byte[]{raw[4][Offset+1]});

            // A new collection is built on each pass so that the binding is replaced as a whole.
            // Bits 0..5 map a set bit to false (warning) and a clear bit to null. Slot 6 is true
            // only when bit 7 is set and bit 6 is clear. Slot 7 is always null.
            Criteria = new ObservableCollection<bool?> {
                stateBits[0] ? false          : default(bool?),
                stateBits[1] ? false          : default(bool?),
                stateBits[2] ? false          : default(bool?),
                stateBits[3] ? false          : default(bool?),
                stateBits[4] ? false          : default(bool?),
                stateBits[5] ? false          : default(bool?),
                                                !stateBits[6] && stateBits[7],
                                                default(bool?)
            };
        }
    }
}
