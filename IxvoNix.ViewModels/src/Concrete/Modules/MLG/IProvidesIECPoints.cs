/*
 * Marks view models that offer a command for exporting IEC points to Excel.
 */
using IxvoNix.ViewModels.Command.Base;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    public interface IProvidesIECPoints
    {
        RelayCommand ExportToExcelCommand { get; }
    }
}
