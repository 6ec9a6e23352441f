/*
 * Outputs module whose public constructor marks it as having high-break relays.
 */
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// An outputs module with high-break relays.
    /// </summary>
    public class CZAZNT_SOLVATIX_REL_Model : CZAZNT_SOLVATIX_Model
    {
        /// <summary>
        /// Deserialization leaves HasHighbreaksRelays to the stored JSON.
        /// </summary>
        [JsonConstructor]
        protected CZAZNT_SOLVATIX_REL_Model()
        { }

        public CZAZNT_SOLVATIX_REL_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
            HasHighbreaksRelays = true;
        }
    }
}
