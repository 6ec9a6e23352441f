/*
 * The kinds of element that can be dragged and dropped.
 */
namespace IxvoNix.Logic.Enums
{
    public enum DragDropElementType
    {
        LadderElement,
        Connector
    }
}
