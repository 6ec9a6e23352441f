// Stand-in for InplaceEditBoxLib (not served here): EditBox, a text block that turns into a text box to rename.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace InplaceEditBoxLib.Views
{
    /// <summary>
    /// Shows Text; a double click edits it in a TextBox. Enter or leaving the box executes
    /// RenameCommand with Tuple&lt;string, object&gt;(new text, DataContext) when the text changed,
    /// Escape cancels. Text itself changes through its binding once the rename is applied.
    /// </summary>
    public class EditBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(EditBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty RenameCommandProperty = DependencyProperty.Register(
            nameof(RenameCommand), typeof(ICommand), typeof(EditBox), new PropertyMetadata(null));

        private readonly TextBlock _textBlock = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly TextBox _textBox = new TextBox { Visibility = Visibility.Collapsed };
        private bool _editing;

        public EditBox()
        {
            _textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });
            _textBox.KeyDown += TextBox_KeyDown;
            _textBox.LostKeyboardFocus += (sender, e) => EndEdit(true);

            var grid = new Grid();
            grid.Children.Add(_textBlock);
            grid.Children.Add(_textBox);
            Content = grid;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand RenameCommand
        {
            get => (ICommand)GetValue(RenameCommandProperty);
            set => SetValue(RenameCommandProperty, value);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (_editing)
            {
                return;
            }

            _editing = true;
            _textBox.Text = Text;
            _textBlock.Visibility = Visibility.Hidden;
            _textBox.Visibility = Visibility.Visible;
            _textBox.Focus();
            _textBox.SelectAll();
            e.Handled = true;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                EndEdit(e.Key == Key.Enter);
                e.Handled = true;
            }
        }

        private void EndEdit(bool commit)
        {
            // Hiding the box takes its focus away, which calls this again; _editing stops that.
            if (!_editing)
            {
                return;
            }

            _editing = false;
            _textBox.Visibility = Visibility.Collapsed;
            _textBlock.Visibility = Visibility.Visible;

            var parameter = Tuple.Create<string, object>(_textBox.Text, DataContext);
            if (commit && _textBox.Text != Text && RenameCommand?.CanExecute(parameter) == true)
            {
                RenameCommand.Execute(parameter);
            }
        }
    }
}
