// Stand-in for AvalonEdit (not served here): the list of a completion window.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>
    /// The entries of a completion window (image, content, description as tool tip), showing those
    /// whose text contains what was typed and selecting the best: a prefix match, then the highest
    /// Priority.
    /// </summary>
    public class CompletionList : ListBox
    {
        private string _typed = string.Empty;

        public CompletionList()
        {
            ItemsSource = CompletionData;
            Items.Filter = item => ((ICompletionData)item).Text.Contains(_typed, StringComparison.OrdinalIgnoreCase);
            ItemTemplate = CreateItemTemplate();
            MaxHeight = 300;
        }

        public ObservableCollection<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();

        internal void SelectItem(string typed)
        {
            _typed = typed ?? string.Empty;
            Items.Refresh();
            // Picks the selection by prefix match and then Priority only, and the filter above
            // keeps plain substring matches only; AvalonEdit's CompletionList also weighs exact
            // and camel-case matches when it filters and selects.
            SelectedItem = Items.Cast<ICompletionData>()
                .OrderByDescending(data => data.Text.StartsWith(_typed, StringComparison.OrdinalIgnoreCase))
                .ThenByDescending(data => data.Priority)
                .FirstOrDefault();
            if (SelectedItem != null)
            {
                ScrollIntoView(SelectedItem);
            }
        }

        private static DataTemplate CreateItemTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetBinding(ToolTipProperty, new Binding(nameof(ICompletionData.Description)));

            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(WidthProperty, 16.0);
            image.SetValue(HeightProperty, 16.0);
            image.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ICompletionData.Image)));
            panel.AppendChild(image);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(ICompletionData.Content)));
            panel.AppendChild(content);

            return new DataTemplate { VisualTree = panel };
        }
    }
}
