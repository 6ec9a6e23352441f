using System;

using IxvoNix.Core.ConcreteModels.SOLVATIX;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    /// <summary>
    /// Maps an SOLVATIX module's local pages 2..5 onto a four-page slot chosen by its OrderNum, as
    /// the generic MWE strategy does, padded to the model's 34 local pages.
    /// </summary>
    [Obsolete]
    public class Generic_SOLVATIX_VirtualIOStrategy : Generic_MWE_VirtualIOStrategy {
        protected override Type ModelType => typeof(SOLVATIX_Model);
        protected override int NumberOfTrailingPages => 28;
    }
}
