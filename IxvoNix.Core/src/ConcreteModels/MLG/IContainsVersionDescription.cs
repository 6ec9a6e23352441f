/*
 * Exposes a text description of the configuration version.
 */
namespace IxvoNix.Core.ConcreteModels.MLG
{
    public interface IContainsVersionDescription
    {
        string ConfigurationVersionDescription { get; }
    }
}
