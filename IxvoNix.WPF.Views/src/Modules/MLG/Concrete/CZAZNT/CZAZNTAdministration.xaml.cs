using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    public partial class CZAZNTAdministration : UserControl
    {
        private readonly Regex _allowedCharactersRegex = new Regex("^\\d*", RegexOptions.Compiled);

        public CZAZNTAdministration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The match checks the text being typed; input that is not all digits is rejected
        /// before it reaches the box.
        /// </summary>
        private void PinInputTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // For "a" the match is "", which differs from the input, so the input is marked handled.
            e.Handled = _allowedCharactersRegex.Match(e.Text).Value != e.Text;
        }
    }
}
