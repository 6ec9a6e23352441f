/*
 * Builds a fixed 35-row by 25-column grid of bordered cells. Each cell shows the element bound at
 * Program[row][column].Content and turns mouse, drag-and-drop and key input into requests for the
 * editor view model's commands. The grid is built once, when the first data context arrives. Each
 * border's Tag marks its column as an element or connector column, and hover, drag-enter and drop
 * read that tag. Dropping a dragged element adds a copy through AddElementCommand, and dropping a
 * Variable or Memory row rewrites the target element's Signal. Dragging an element out of its cell
 * removes the original once a drop reports Link, so the element moves.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.DragDrop;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.Models;
using IxvoNix.Logic.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using IxvoNix.Logic.Base;

namespace IxvoNix.WPF.Views.Logic
{
    /// <summary>
    /// Interaction logic for LadderDiagramEditorView.xaml
    /// </summary>
    public partial class LadderDiagramEditorView : UserControl
    {
        /// <summary>
        /// Grid dimensions in cells and pixels; the binding path, both cell arrays and the column
        /// parity rule all depend on these values.
        /// </summary>
        private const int NUMBER_OF_ROWS = 35;
        private const int NUMBER_OF_COLUMNS = 25;
        private const int NARROW_COLUMN_WIDTH = 25;
        private const int WIDE_COLUMN_WIDTH = 110;
        private const int ROW_HEIGHT = 100;

        /// <summary>
        /// Opaque grey used both as the grid background and as the neutral border colour, so a
        /// zero-thickness border blends into the grid.
        /// </summary>
        private readonly Brush _backgroundColor = new SolidColorBrush(Color.FromArgb(255, 158, 158, 158));

        /// <summary>
        /// Both arrays are indexed [row, column], which matches the Program[row][column] binding
        /// path and the (py, px) pair used for add requests.
        /// </summary>
        private Border[,] _cellsBorders;
        private ContentPresenter[,] _cellsPresenters;
        private Grid _ladderGrid;

        private LadderDiagramEditorViewModel _viewModel;

        #region Constructor

        public LadderDiagramEditorView()
        {
            InitializeComponent();
            DataContextChanged += LadderDiagramEditorView_DataContextChanged;
        }

        private void LadderDiagramEditorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other context, null included, throws, because every handler below calls commands
            // on this view model.
            _viewModel = e.NewValue as LadderDiagramEditorViewModel ??
                throw new ArgumentException("Invalid view model type");

            _cellsBorders = new Border[NUMBER_OF_ROWS, NUMBER_OF_COLUMNS];
            _cellsPresenters = new ContentPresenter[NUMBER_OF_ROWS, NUMBER_OF_COLUMNS];
            _ladderGrid = CreateLadderGrid();
            // Unsubscribing means a later data-context change keeps the existing grid and view
            // model reference instead of building a second grid.
            DataContextChanged -= LadderDiagramEditorView_DataContextChanged;
        }

        #endregion

        #region Methods

        private Grid CreateLadderGrid()
        {
            Grid ladderGrid = new Grid
            {
                Background = _backgroundColor
            };

            // Even columns are narrow (25) and odd columns wide (110), giving 13 narrow and 12
            // wide columns, so 13*25 + 12*110 = 1645 pixels across and 35*100 = 3500 down.
            for (int i = 0; i < NUMBER_OF_COLUMNS; i++)
                ladderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(i % 2 > 0 ? WIDE_COLUMN_WIDTH : NARROW_COLUMN_WIDTH) });

            for (int i = 0; i < NUMBER_OF_ROWS; i++)
                ladderGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ROW_HEIGHT) });

            // The outer loop runs over columns (i) and the inner over rows (j), so stores and
            // bindings below use [j, i] to keep row-first indexing.
            for (int i = 0; i < NUMBER_OF_COLUMNS; i++)
                for (int j = 0; j < NUMBER_OF_ROWS; j++)
                {
                    // The Tag copies the column parity, with odd columns marked Connector and even
                    // ones LadderElement; drag-enter colouring and the drop handler read it back.
                    Border cellContainer = new Border
                    {
                        BorderBrush = _backgroundColor,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(0),
                        Background = Brushes.Transparent,
                        Tag = i % 2 > 0 ? DragDropElementType.Connector : DragDropElementType.LadderElement
                    };
                    cellContainer.MouseEnter += CellContainer_MouseEnter;
                    cellContainer.MouseLeave += CellContainer_MouseLeave;
                    cellContainer.DragEnter += CellContainer_DragEnter;
                    cellContainer.DragLeave += CellContainer_DragLeave;
                    // Without AllowDrop the border would not receive DragEnter, DragLeave or
                    // PreviewDrop.
                    cellContainer.AllowDrop = true;
                    cellContainer.PreviewDrop += CellContainer_PreviewDrop;
                    cellContainer.MouseDown += CellContainer_MouseDown;
                    Grid.SetColumn(cellContainer, i);
                    Grid.SetRow(cellContainer, j);

                    ContentPresenter presenter = new ContentPresenter
                    {
                        Content = LadderElement.Empty
                    };
                    // For example, i = 3 and j = 7 give the path Program[7][3].Content, the model
                    // cell in row 7, column 3.
                    Binding binding = new Binding($"Program[{j}][{i}].Content");
                    presenter.SetBinding(ContentPresenter.ContentProperty, binding);

                    _cellsBorders[j, i] = cellContainer;
                    _cellsPresenters[j, i] = presenter;
                    cellContainer.Child = presenter;
                    ladderGrid.Children.Add(cellContainer);
                    // Subscribing per presenter lets spans follow each content change, as handled
                    // by ContentPresenter_DataContextChanged.
                    presenter.DataContextChanged += ContentPresenter_DataContextChanged;
                }

            GridLadderContainer.Content = ladderGrid;
            return ladderGrid;
        }

        /// <summary>
        /// A function block widens its cell's border to span ColumnsUsed by RowsUsed cells from
        /// that corner and raises it to Z-index 1000 so it draws over neighbouring cells. For
        /// example, a block using 3 columns and 2 rows at row 4, column 2 covers rows 4 to 5 and
        /// columns 2 to 4. Any other content sets the span back to one cell.
        /// </summary>
        private void ContentPresenter_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IxvoNix.Logic.Ladder.Elements.FunctionBlock functionBlock)
            {
                ContentPresenter presenter = sender as ContentPresenter;
                Border border = VisualTreeHelper.GetParent(presenter) as Border;
                Grid.SetColumnSpan(border, functionBlock.ColumnsUsed);
                Grid.SetRowSpan(border, functionBlock.RowsUsed);
                Panel.SetZIndex(border, 1000);
            }
            else
            {
                ContentPresenter presenter = sender as ContentPresenter;
                Border border = VisualTreeHelper.GetParent(presenter) as Border;
                Grid.SetColumnSpan(border, 1);
                Grid.SetRowSpan(border, 1);
            }
        }

        private void CellContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left click that lands on a TextBlock starts no drag.
                if (InputHitTest(e.GetPosition(this)) is TextBlock)
                    return;
                if (sender is Border border && border.Child is ContentPresenter presenter)
                {
                    LadderElement item = presenter.Content as LadderElement;
                    // DoDragDrop returns only when the drag ends, and the drop handler reports
                    // Link only after AddElementCommand ran. Removing the original then turns the
                    // drag into a move.
                    if (DragDrop.DoDragDrop(AvailableElementsList, DragDropElement.Create(item), DragDropEffects.Link) == DragDropEffects.Link)
                    {
                        RemoveItemRequest request = RemoveItemRequest.Create(item);
                        if (_viewModel.RemoveElementCommand.CanExecute(request))
                            _viewModel.RemoveElementCommand.Execute(request);
                    }
                }
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                if (sender is Border border && border.Child is ContentPresenter presenter)
                {
                    // A right click only acts on connectors and asks the view model to step the
                    // connector to its next type.
                    if (presenter.Content is Connector connector)
                    {
                        ConnectorIncrementRequest request = ConnectorIncrementRequest.Create(connector);
                        if (_viewModel.IncrementConnectorTypeCommand.CanExecute(request))
                            _viewModel.IncrementConnectorTypeCommand.Execute(request);
                    }
                }

            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                // A middle click removes whatever ladder element the cell holds, with no drag.
                if (sender is Border border && border.Child is ContentPresenter presenter)
                {
                    if (presenter.Content is LadderElement ladderElement)
                    {
                        RemoveItemRequest request = RemoveItemRequest.Create(ladderElement);
                        if (_viewModel.RemoveElementCommand.CanExecute(request))
                            _viewModel.RemoveElementCommand.Execute(request);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over all 875 borders, returning (-1, -1) when the border is absent. The
        /// break ends only the inner loop, which still leaves the same result because each border
        /// is stored once.
        /// </summary>
        private (int py, int px) LocateCellInTable(Border[,] cells, Border element)
        {
            int py = -1, px = -1;
            for (int i = 0; i < cells.GetLength(0); i++)
            {
                for (int j = 0; j < cells.GetLength(1); j++)
                {
                    if (element == cells[i, j])
                    {
                        py = i;
                        px = j;
                        break;
                    }
                }
            }
            return (py, px);
        }

        private void CellContainer_PreviewDrop(object sender, DragEventArgs e)
        {
            Border cell = sender as Border;
            // Starting from None means any path that adds nothing reports no effect, and so the
            // drag source removes nothing.
            e.Effects = DragDropEffects.None;

            if (e.Data.GetData(typeof(DragDropElement)) is DragDropElement ddElement)
            {
                LadderElement element = ddElement.Element;
                if (element != null)
                {
                    var (py, px) = LocateCellInTable(_cellsBorders, cell);

                    // Dropping an element onto the cell that already holds that same instance is
                    // ignored, so dragging back onto the source cell neither adds nor removes.
                    if (px >= 0 && py >= 0 && element != _cellsPresenters[py, px].Content)
                    {
                        // A connector dropped onto a connector column becomes a new Filler; every
                        // other drop adds a deep clone, so the grid does not share the dragged
                        // instance.
                        LadderElement item = element is Connector && (DragDropElementType)cell.Tag == DragDropElementType.Connector
                            ? new Filler()
                            : global::Common.Library.Cloner.DeepClone(element);

                        AddItemRequest request = AddItemRequest.Create(item, py, px);

                        // Whether the drop lands is decided by the command's CanExecute, not by
                        // the colour DragEnter showed.
                        if (_viewModel.AddElementCommand.CanExecute(request))
                        {
                            _viewModel.AddElementCommand.Execute(request);
                            e.Effects = DragDropEffects.Link;
                        }
                    }
                }
            }
            else if (e.Data.GetData(typeof(Variable)) is Variable variable)
            {
                if (cell.Child is ContentPresenter presenter)
                {
                    if (presenter.DataContext is LadderElement context)
                    {
                        // The "name:value" form is used only while name plus value length is under
                        // 16. For example, "Start" and "1" give 6, so Signal becomes "Start:1";
                        // longer pairs keep just the name.
                        if (variable.Name.Length + variable.Value.Value.Length < 16)
                            context.Signal = variable.Name + ":" + variable.Value.Value;
                        else
                            context.Signal = variable.Name;
                        e.Effects = DragDropEffects.Link;
                    }
                }
            }
            else if (e.Data.GetData(typeof(Memory)) is Memory memory)
            {
                if (cell.Child is ContentPresenter presenter)
                {
                    if (presenter.DataContext is LadderElement context)
                    {
                        // The + 1 counts the colon, so "Motor" with address "10" gives 5 + 2 + 1 =
                        // 8 and Signal "Motor:10"; at 16 or more only the description is kept.
                        if (memory.Description.Length + memory.ByteAddr_1.Length + 1 < 16)
                            context.Signal = memory.Description + ":" + memory.ByteAddr_1;
                        else
                            context.Signal = memory.Description;
                        e.Effects = DragDropEffects.Link;
                    }
                }
            }

        }

        private void CellContainer_DragLeave(object sender, DragEventArgs e)
        {
            Border cell = sender as Border;
            ChangeCellState(cell, CellState.Neutral);
        }

        /// <summary>
        /// A dragged element of type LadderElement is allowed over any cell, and other types only
        /// over cells with the same tag; a connector over an even column turns red. Variable and
        /// Memory drags change no colour here.
        /// </summary>
        private void CellContainer_DragEnter(object sender, DragEventArgs e)
        {
            Border cell = sender as Border;
            if (e.Data.GetData(typeof(DragDropElement)) is DragDropElement element)
            {
                DragDropElementType cellType = (DragDropElementType)cell.Tag;

                if (element.Type == DragDropElementType.LadderElement || element.Type == cellType)
                    ChangeCellState(cell, CellState.DragOverAllowed);
                else
                    ChangeCellState(cell, CellState.DragOverDisallowed);
            }
        }

        private void CellContainer_MouseLeave(object sender, MouseEventArgs e)
        {
            ChangeCellState(sender as Border, CellState.Neutral);
        }

        private void CellContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            ChangeCellState(sender as Border, CellState.MouseOver);
        }

        private void AvailableElementsList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses whose original source is a Border start a drag, and the palette item is
            // deep-cloned so the palette's own element is never handed out.
            if (e.OriginalSource is Border border)
            {
                LadderElement clone = global::Common.Library.Cloner.DeepClone(border.DataContext as LadderElement);
                DragDrop.DoDragDrop(AvailableElementsList, DragDropElement.Create(clone), DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Only the border brush and thickness change; Neutral and any unlisted state restore the
        /// grey, zero-thickness border.
        /// </summary>
        private void ChangeCellState(Border cell, CellState state)
        {
            switch (state)
            {
                case CellState.MouseOver:
                    cell.BorderBrush = Brushes.Black;
                    cell.BorderThickness = new Thickness(1);
                    break;

                case CellState.DragOverAllowed:
                    cell.BorderBrush = Brushes.Green;
                    cell.BorderThickness = new Thickness(1);
                    break;

                case CellState.DragOverDisallowed:
                    cell.BorderBrush = Brushes.Red;
                    cell.BorderThickness = new Thickness(1);
                    break;

                default:
                    cell.BorderBrush = _backgroundColor;
                    cell.BorderThickness = new Thickness(0);
                    break;
            }
        }

        private void ElementsGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void AddVariableButton_Click(object sender, RoutedEventArgs e)
        {
            AddVariableRequest request = new AddVariableRequest()
            {
                Name = VariableNameTextBox.Text,
                Value = VariableValueTextBox.Text
            };
            // When the command refuses the request, both text boxes get a visible border as a
            // marker; VariablePropsTextChanged clears it again on the next edit.
            if (_viewModel.AddVariableCommand.CanExecute(request))
                _viewModel.AddVariableCommand.Execute(request);
            else
            {
                VariableNameTextBox.BorderThickness = new Thickness(1);
                VariableValueTextBox.BorderThickness = new Thickness(1);
            }
        }

        private void VariablePropsTextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).BorderThickness = new Thickness(0);
        }

        private void VariablesDataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StartDragFromDataGrid(sender as DataGrid, e.OriginalSource as DependencyObject);
        }

        private void SignalsDataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StartDragFromDataGrid(sender as DataGrid, e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// The row is found from the pressed element and selected, and its data item is dragged
        /// with Link. The drop handler acts on it only if it is a Variable or a Memory.
        /// </summary>
        private void StartDragFromDataGrid(DataGrid source, DependencyObject element)
        {
            if (ItemsControl.ContainerFromElement(source, element) is DataGridRow row)
            {
                row.IsSelected = true;
                DragDrop.DoDragDrop(source, row.DataContext, DragDropEffects.Link);
            }
        }

        private void VariablesDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Delete removes the variable of the row that holds the focused element; a key
                // press outside a row does nothing.
                if (ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) is DataGridRow row)
                {
                    RemoveVariableRequest request = new RemoveVariableRequest() { Target = row.DataContext as Variable };
                    _viewModel.RemoveVariableCommand.Execute(request);
                }
            }
        }

        /// <summary>
        /// Keyboard.Modifiers is tested as a bit mask, so Ctrl with Shift or Alt also triggers redo
        /// or undo, and the key event is not marked handled.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Y:
                    // Undo and redo run only when the Ctrl key is held.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                        _viewModel.RedoChangeCommand.Execute(null);
                    break;

                case Key.Z:
                    if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                        _viewModel.UndoChangeCommand.Execute(null);
                    break;
            }
        }

        private void VariablesSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change sends the full current search text to the view model, so filtering
            // runs on every keystroke.
            _viewModel.MatchVariablesWithSearchTextCommand.Execute(VariablesSearchTextBox.Text);
        }

        private void SignalsSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.MatchSignalsWithSearchTextCommand.Execute(SignalsSearchTextBox.Text);
        }

        #endregion
    }
}
