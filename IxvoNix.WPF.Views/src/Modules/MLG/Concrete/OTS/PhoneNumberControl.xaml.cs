/*
 * Lets the user enter a phone number as a ushort Prefix and a uint Number, each typed into its own
 * text box that accepts only digits. Typed text is parsed in the TextChanged handlers and written
 * to the dependency properties. Property changes from bindings flow back through the static change
 * callbacks, which rewrite the box text. A value that fails to parse becomes 0, and the callback
 * then shows "0" in the box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.OTS
{
    /// <summary>
    /// Interaction logic for PhoneNumberControl.xaml
    /// </summary>
    public partial class PhoneNumberControl : UserControl
    {
        #region Readonly

        /// <summary>
        /// Assigning this field directly does not update the text boxes; only the ReadOnly setter
        /// does that.
        /// </summary>
        public bool _readOnly = false;

        #endregion Readonly

        #region Dependency properties

        /// <summary>
        /// Binds two-way by default, so a parsed prefix is pushed back to the bound source; the
        /// default is 0.
        /// </summary>
        public static readonly DependencyProperty PrefixProperty =
            DependencyProperty.Register("Prefix", typeof(ushort), typeof(PhoneNumberControl), new FrameworkPropertyMetadata((ushort)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PrefixPropertyChanged));

        public ushort Prefix
        {
            get { return (ushort)GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
        }

        public static readonly DependencyProperty NumberProperty =
            DependencyProperty.Register("Number", typeof(uint), typeof(PhoneNumberControl), new FrameworkPropertyMetadata((uint)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, NumberPropertyChanged));

        public uint Number
        {
            get { return (uint)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        #endregion Dependency properties

        #region Properties

        /// <summary>
        /// The setter applies the flag to both text boxes at once.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                this.PrefixChooser.IsReadOnly = value;
                this.NumberChooser.IsReadOnly = value;
            }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Holds the characters '0' through '9', built by turning each integer from 0 to 9 into its
        /// single character.
        /// </summary>
        private HashSet<char> _allowedCharacters;

        #endregion Fields

        #region Constructor

        public PhoneNumberControl()
        {
            InitializeComponent();

            // Add allowed characters (only numbers)
            _allowedCharacters = new HashSet<char>(Enumerable.Range(0, 10)
                                                             .Select(x => x.ToString().ToCharArray().First()));
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// One character outside the set rejects the whole composition, so pasting "1a" through
        /// text input adds nothing.
        /// </summary>
        private void PrefixChooser_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;

            for (int i = 0; i < text.Length; i++)
            {
                if (!_allowedCharacters.Contains(text[i]))
                {
                    // This new character is not allowed
                    e.Handled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Empty text, or text too large for a ushort such as "70000" (the maximum is 65535), sets
        /// Prefix to 0; if Prefix was not already 0, the change callback sets the box to "0".
        /// </summary>
        private void PrefixChooser_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(PrefixChooser.Text) &&
                 ushort.TryParse(PrefixChooser.Text, out ushort prefix))
            {
                Prefix = prefix;
            }
            else
            {
                Prefix = 0;
            }
        }

        private void NumberChooser_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;

            for (int i = 0; i < text.Length; i++)
            {
                if (!_allowedCharacters.Contains(text[i]))
                {
                    // This new character is not allowed
                    e.Handled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same rule as the prefix, but the limit is the uint maximum, 4294967295, so an
        /// eleven-digit entry falls back to 0.
        /// </summary>
        private void NumberChooser_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (!string.IsNullOrEmpty(NumberChooser.Text) &&
                 uint.TryParse(NumberChooser.Text, out uint number))
            {
                Number = number;
            }
            else
            {
                Number = 0;
            }
        }

        #endregion Events

        #region Utils

        private static void PrefixPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is PhoneNumberControl number)
                number.SetPrefix(e.NewValue);
        }

        private static void NumberPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is PhoneNumberControl number)
                number.SetNumber(e.NewValue);
        }

        /// <summary>
        /// Setting Text raises TextChanged, which parses the same value back; because Prefix is
        /// unchanged, no further callback runs and the cycle ends.
        /// </summary>
        private void SetPrefix(object newValue)
        {
            if (newValue is ushort prefix)
                this.PrefixChooser.Text = prefix.ToString();
        }

        private void SetNumber(object newValue)
        {
            if (newValue is uint number)
                this.NumberChooser.Text = number.ToString();
        }

        #endregion Utils

    }
}
