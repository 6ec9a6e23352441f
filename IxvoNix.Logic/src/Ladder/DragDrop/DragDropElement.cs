/*
 * Wraps an element about to be dragged, tagging it as a connector, including subclasses such as
 * Rail, or as an ordinary ladder element. Create is the only way to build one, and it rejects
 * null.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using System;

namespace IxvoNix.Logic.Ladder.DragDrop {

	public class DragDropElement {
		public DragDropElementType Type { get; }
		public LadderElement Element { get; }

		private DragDropElement(LadderElement element, DragDropElementType type) {
			Type = type;
			Element = element;
		}

		public static DragDropElement Create(LadderElement element) {
			if (element is null) {
				throw new ArgumentNullException(nameof(element), "Ladder element to drag cannot be null");
			}
			return new DragDropElement(element, element is Connector
				? DragDropElementType.Connector
				: DragDropElementType.LadderElement);
		}

	}

}
