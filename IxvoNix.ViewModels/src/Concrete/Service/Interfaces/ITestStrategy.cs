/*
 * Test that runs asynchronously against a module view model and reports its outcome as a bool.
 */
using IxvoNix.ViewModels.Base;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Interfaces
{
    public interface ITestStrategy
    {
        Task<bool> RunTestAsync(ModuleBaseViewModel testTarget);
    }
}
