using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.CZAZNT
{
    public partial class CZAZNTAdministration : UserControl
    {
        private readonly Regex _allowedCharactesRegex = new Regex("^\\d*", RegexOptions.Compiled);

        public CZAZNTAdministration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The match keeps the leading run of digits already in the box; it checks the current
        /// text, not the character being typed.
        /// </summary>
        private void PinInputTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // For "12a3" the match is "12", so everything from the first non-digit on is dropped.
            textBox.Text = _allowedCharactesRegex.Match(textBox.Text).Value;
        }
    }
}
