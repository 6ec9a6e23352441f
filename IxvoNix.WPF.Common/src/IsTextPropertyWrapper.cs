/*
 * Reports whether the referenced check box is ticked; a missing box or an unticked or
 * indeterminate one reads as false.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Common
{
    public class IsTextPropertyWrapper : DependencyObject
    {
        public CheckBox IsTextCheckBox { get; set; }

        public bool IsText => IsTextCheckBox?.IsChecked == true;
    }
}
