using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// A binary inputs module of the VAMP kind; its tracks and pages are those of the MWE module.
    /// </summary>
    public class CZAZNT_MVA_Model : CZAZNT_MWE_Model
    {
        [JsonConstructor]
        protected CZAZNT_MVA_Model()
        { }

        public CZAZNT_MVA_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
        }
    }
}
