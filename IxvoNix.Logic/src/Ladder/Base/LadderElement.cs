/*
 * Base type for every ladder diagram cell: it holds a header and a signal text, stored through the
 * inherited SetProperty, and the constructor fills both with placeholder texts. One shared Empty
 * instance marks unused cells and is compared by reference elsewhere.
 */
using IxvoNix.Core;

namespace IxvoNix.Logic.Ladder.Base {
	public class LadderElement : ObservableModel {
		private const string DEFAULT_HEADER = "Brak opisu";
		private const string DEFAULT_SIGNAL = "Brak sygnału";

		/// <summary>
		/// The initializer runs after the protected constructor, so its texts replace the defaults;
		/// reference identity, not the texts, is what identifies an empty cell.
		/// </summary>
		public static LadderElement Empty { get; } = new LadderElement {
			Header = "Pusty element",
			Signal = "-"
		};

		private string header;
		private string signal;

		public string Header {
			get => header;
			set => SetProperty(ref header, value, nameof(Header));
		}

		public string Signal {
			get => signal;
			set => SetProperty(ref signal, value, nameof(Signal));
		}

		protected LadderElement() {
			Header = DEFAULT_HEADER;
			Signal = DEFAULT_SIGNAL;
		}
	}
}
