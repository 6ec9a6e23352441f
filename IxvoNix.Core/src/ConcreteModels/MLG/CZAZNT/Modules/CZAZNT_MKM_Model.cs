using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// A communication module (MKM, four RS485 ports) of CZAZ-NT; its port pages are kept as read.
    /// </summary>
    public class CZAZNT_MKM_Model : CZAZNTModuleBase
    {
        [JsonConstructor]
        protected CZAZNT_MKM_Model()
        { }

        public CZAZNT_MKM_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
        }
    }
}
