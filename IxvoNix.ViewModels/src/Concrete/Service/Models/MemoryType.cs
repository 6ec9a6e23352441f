/*
 * Three memory kinds with fixed numeric values 0, 1 and 2.
 */
namespace IxvoNix.ViewModels.Concrete.Service.Models
{
    public enum MemoryType
    {
        Other = 0,
        Configuration = 1,
        Labels = 2
    }
}
