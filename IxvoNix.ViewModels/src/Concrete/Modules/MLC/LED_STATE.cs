
/*
 * Four LED states, ordered from OFF through SLOW and FAST to ON.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public  enum LED_STATE
    {
        OFF,
        SLOW,
        FAST,
        ON
    }
}
