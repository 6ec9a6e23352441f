/*
 * Code-behind for an instruction-list text editor. It loads a syntax-highlighting definition into
 * the AvalonEdit editor and opens a completion popup of variables and signals when "@" is typed.
 * It also asks the view model to scan for new variables after every keystroke. When the data
 * context is first set, it wires two delegates so the view model can push code into the editor or
 * pull the editor text into its UserCode property, and it attaches a filtered view of the signals
 * to the symbol grid. Double-clicking a grid cell inserts that symbol's address and description at
 * the caret.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using IxvoNix.Logic;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Models;
using IxvoNix.Logic.ViewModels;
using IxvoNix.Logic.ViewModels.Base;

namespace IxvoNix.WPF.Views.Logic
{
    /// <summary>
    /// Interaction logic for InstructionListEditorView.xaml
    /// </summary>
    public partial class InstructionListEditorView : UserControl
    {
        #region Fields
        //*************************************** FIELDS

        private const double VARIABLE_PRIORITY = 2;
        /// <summary>
        /// Passed as the priority of each completion item; variables get the larger value.
        /// </summary>
        private const double SYMBOL_PRIORITY = 1;

        /// <summary>
        /// Null until the first data context is set; handlers that use it depend on that having
        /// happened.
        /// </summary>
        InstructionListEditorViewModel _viewModel;
        /// <summary>
        /// Default view over AvailableSignals whose filter is re-run when the search text changes.
        /// </summary>
        ICollectionView _symbolsTableView;
        #endregion
        #region Costructors
        //*************************************** CONSTRUCTORS

        /// <summary>
        /// Default constructor.
        /// Initializes component and sets viewmodel usercode variables when the control datacontext
        /// is set.
        /// </summary>
        public InstructionListEditorView()
        {
            InitializeComponent();

            // The handler removes itself after its first run, so only the first data context is
            // wired.
            DataContextChanged += LogicConfiguratorMainWindow_DataContextChanged;

            //Add numbers, punctuation etc to AvalonEdit texteditor
            XshdSyntaxDefinition definition;
            // The path is resolved against the application's base directory, so the editor loads
            // whatever the working directory is.
            using (XmlReader reader = XmlReader.Create(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "IL-Mode.xshd")))
            {
                definition = HighlightingLoader.LoadXshd(reader);
            }

            // Converts the parsed XSHD into a usable highlighting, resolving references through
            // the global manager.
            textEditor.SyntaxHighlighting = HighlightingLoader.Load(definition, HighlightingManager.Instance);

            //attach event handlers for code completion 
            textEditor.TextArea.TextEntered += CodeCompletionTextEnteredHandler;

            // Subscribed after the completion handler, so it runs second on each typed character.
            textEditor.TextArea.TextEntered += VariablesBlockCheck;
        }
        #endregion
        #region Private methods
        //*************************************** PRIVATE METHODS

        private void VariablesBlockCheck(object sender, TextCompositionEventArgs e)
        {
            // The whole editor text is passed as the command parameter, not just the typed
            // characters.
            _viewModel.CheckForNewVariablesCommand.Execute(textEditor.Text);
        }

        void CodeCompletionTextEnteredHandler(object sender, TextCompositionEventArgs e)
        {
            // Only a typed "@" opens the popup, and the "@" stays in the text.
            if (e.Text == "@")
            {
                CompletionWindow completionWindow = new CompletionWindow(textEditor.TextArea);

                IList<ICompletionData> data = completionWindow.CompletionList.CompletionData;

                // Variables are added before signals, so they come first in the list.
                foreach (VariableCompletionData item in _viewModel.AvailableVariables.Select(x => new VariableCompletionData(x, VARIABLE_PRIORITY)))
                {
                    data.Add(item);
                }

                foreach (SymbolCompletionData item in _viewModel.AvailableSignals.Select(x => new SymbolCompletionData(x, SYMBOL_PRIORITY)))
                {
                    data.Add(item);
                }
                // A new popup is created on every "@".
                completionWindow.Show();
            }
        }

        /// <summary>
        /// Sets view's viewmodel and viewmodel event handlers.
        /// </summary>
        void LogicConfiguratorMainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context type, or null, throws here.
            _viewModel = DataContext as InstructionListEditorViewModel ?? throw new ArgumentException("Invalid viewModel type");
            // These delegates let the view model sync code without holding a reference to the
            // editor.
            _viewModel.UpdateCodeFromView = UpdateUserCodePropertyInViewModel;
            _viewModel.UpdateCodeInView = UpdateCodeInEditor;

            // The default view is shared by every binding to this collection, so the filter set
            // below applies to all of them.
            _symbolsTableView = CollectionViewSource.GetDefaultView(_viewModel.AvailableSignals);

            _symbolsTableView.Filter = SymbolsFilterPredicateHandler;
            SymbolTableDataGrid.ItemsSource = _symbolsTableView;

            DataContextChanged -= LogicConfiguratorMainWindow_DataContextChanged;
        }

        private void UpdateCodeInEditor()
        {
            // Send priority with Invoke runs synchronously ahead of queued work, so the editor
            // holds the new text before the view model's call returns.
            Dispatcher.Invoke(new Action(() =>
            {
                textEditor.Text = _viewModel.UserCode;

            }), DispatcherPriority.Send);
        }

        private void UpdateUserCodePropertyInViewModel()
        {
            // Synchronous for the same reason: the view model can read UserCode right after
            // calling this.
            Dispatcher.Invoke(new Action(() =>
            {
                _viewModel.UserCode = textEditor.Text;
            }), DispatcherPriority.Send);
        }

        /// <summary>
        /// These menu handlers forward to the editor's own undo stack and clipboard commands.
        /// </summary>
        private void UndoMenuItem_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Undo();
        }

        private void RedoMenuItem_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Redo();
        }

        private void CutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Cut();
        }

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Copy();
        }

        private void PasteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            textEditor.Paste();
        }

        private void SearchSymbolTableTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Re-runs the filter over every signal.
            _symbolsTableView.Refresh();
        }

        private bool SymbolsFilterPredicateHandler(object obj)
        {
            if (obj is Memory f)
            {
                // Case-insensitive substring match on Description. For example, "motor" keeps
                // "Main Motor Run", and an empty search keeps every item because IndexOf returns
                // 0.
                return f.Description.IndexOf(SearchSymbolTableTextBox.Text, StringComparison.OrdinalIgnoreCase) < 0 ? false : true;
            }
            // Items that are not Memory are hidden.
            return false;
        }

        private void DataGridCell_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridCell cell)
            {
                if (cell.DataContext is Memory var)
                {
                    //add a space unless the preceding character is already one
                    int x = textEditor.CaretOffset;
                    // With the caret at 0 a space is added. After "LD " none is added, because the
                    // character before the caret is already a space.
                    string space = x > 0 && textEditor.Text[x - 1] == ' ' ? "" : " ";
                    // For example, typing "LD" and double-clicking gives "LD %" followed by the
                    // address, then the description wrapped in "(* *)".
                    string operand = space + "%" + var.ByteAddr_1 + " (* " + var.Description + " *)";
                    textEditor.Document.Insert(x, operand);
                }
            }
        }
        #endregion
    }
}
