/*
 * Chooses how a module buffer is drawn from its Id: Id 1 and Id 2 get their own templates, Ids 3,
 * 4, 6, 7, 8, 12 and 13 share Standard, and everything else gets Empty, including items that are
 * not a ModuleBufferDisplay.
 */
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common.TemplateSelectors
{
    public class CZAZNTBufferRepresentationSelector : DataTemplateSelector
    {
        public DataTemplate Empty { get; set; }
        public DataTemplate Standard { get; set; }
        public DataTemplate PowerSupply { get; set; }
        public DataTemplate LogicModule { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ModuleBufferDisplay module)
            {
                switch (module.Id)
                {
                    case 1: // PowerSupply
                        return PowerSupply;

                    case 2: // LogicModule
                        return LogicModule;

                    case 3:
                        return Standard;
                    case 4:
                        return Standard;

                    case 5: // Empty
                        return Empty;

                    case 6:
                        return Standard;
                    case 7:
                        return Standard;
                    case 8:
                        return Standard;

                    case 12:
                        return Standard;
                    case 13:
                        return Standard;

                    // Unlisted Ids such as 9, 10, 11 or 14 break out of the switch and reach the
                    // Empty return below, the same template as Id 5.
                    default:
                        break;
                }
            }

            // Also covers a null item, since the pattern match fails for null.
            return Empty;
        }
    }
}
