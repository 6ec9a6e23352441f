/*
 * The four visual states a cell can be in during hover and drag.
 */
namespace IxvoNix.Logic.Enums
{
    public enum CellState
    {
        Neutral,
        MouseOver,
        DragOverAllowed,
        DragOverDisallowed
    }
}
