using IxvoNix.Core.AsyncTasks;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.Tests;
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    /// <summary>
    /// LED display states, from off through slow and fast blinking to steady on.
    /// </summary>
    public  enum LED_STATE
    {
        OFF,
        SLOW,
        FAST,
        ON
    }
}
