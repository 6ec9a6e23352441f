/*
 * Placeholder device and module types that add nothing and pass header, ID and parent straight to
 * their base classes. Their private parameterless constructors carry JsonConstructor, so Json.NET
 * can still create them.
 */
using Newtonsoft.Json;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.ConcreteModels
{
    public class UnknownDevice : MLGBase
    {
        [JsonConstructor]
        private UnknownDevice () : base()
        { }

        public UnknownDevice(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        { }
    }

    public class UnknownModule : ConfigurationObject
    {
        [JsonConstructor]
        private UnknownModule() : base()
        { }

        public UnknownModule(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        { }
    }
}
