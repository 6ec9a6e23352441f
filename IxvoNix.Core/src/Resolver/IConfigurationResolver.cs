/*
 * Both members take a local and a remote configuration. Verify returns a bool synchronously, while
 * ResolveAsync asynchronously yields an MLGBase.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using System.Threading.Tasks;

namespace IxvoNix.Core.Resolver
{
    public interface IConfigurationResolver
    {
        Task<MLGBase> ResolveAsync(ConfigurationObject localConfig, ConfigurationObject remoteConfig);
        bool Verify(ConfigurationObject localConfig, ConfigurationObject remoteConfig);
    }
}
