/*
 * Excitement states valued 0, 1 and 3, with no member for 2.
 */
namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum ZSZMWYExcitementState
    {
        Neutral = 0, 
        ManualOpen = 1, 
        ManualClose = 3
    }
}
