/*
 * Manages up to two vertical measurement cursors on a chart canvas, plus the window's own
 * title-bar buttons. A left click grabs a nearby cursor or places a new one. Dragging moves the
 * grabbed cursor between the margins and the other cursor, Left and Right arrows step a selected
 * cursor by one sample's screen width, and Delete removes selected cursors. Each change builds a
 * new DataLine through ConstructDataLine, which reads the nearest sample of every chart, and swaps
 * it in on the canvas. Plot events, canvas resizes and the Alt key rebuild the cursors the same
 * way.
 */
using Microsoft.Win32;
using IxvoNix.Belroto.DataLineControl;
using IxvoNix.Core.DataIO.Recordings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxvoNix.Belroto.Utils;

namespace IxvoNix.Belroto
{
    /// <summary>
    /// Interaction logic for BelrotoMainWindow.xaml
    /// </summary>
    public partial class BelrotoMainWindow : System.Windows.Window
    {
        /// <summary>
        /// Either cursor may be null, and the drag and arrow-key limits keep the left one at or
        /// before the right one. Each move replaces the object, so these fields are reassigned
        /// rather than updated in place.
        /// </summary>
        private DataLine LeftLine = null;
        private DataLine RightLine = null;

        /// <summary>
        /// Clicks and drags count only for canvas x between LEFT_MARGIN (37.5 here) and ActualWidth
        /// - RIGHT_MARGIN; on an 800-wide canvas that is 37.5 to 786.
        /// </summary>
        private readonly double LEFT_MARGIN = 49.5 - 12; // Temp hard dirty solution 
        private readonly double RIGHT_MARGIN = 14;
        /// <summary>
        /// A click grabs a cursor only when it lands strictly less than this distance from it: 14.9
        /// away grabs, 15 away does not.
        /// </summary>
        private readonly double DRAG_MARGIN = 15;

        /// <summary>
        /// When true, ConstructDataLine gives a cursor only its time label and skips the per-chart
        /// value labels.
        /// </summary>
        private bool _suppressUpdates = false;
        /// <summary>
        /// True while Alt is held with both cursors present. In this state the time labels show the
        /// right-minus-left difference, and the left cursor cannot be dragged.
        /// </summary>
        private bool _alternateView = false;

        private BelrotoViewModel _viewModel;

        public BelrotoMainWindow()
        {
            InitializeComponent();
            // Event wiring waits for Loaded because it reads DataContext.
            Loaded += BelrotoMainWindow_Loaded;
        }

        /// <summary>
        /// Assumes DataContext is a BelrotoViewModel by the time the window loads; the events are
        /// marshalled to the UI thread.
        /// </summary>
        private void BelrotoMainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModel = DataContext as BelrotoViewModel;
            // Dispatcher.Invoke runs the rebuild synchronously on the window's thread, so the
            // thread raising the event waits until the cursors are rebuilt.
            _viewModel.PlotsUpdated += (source, f) => Dispatcher.Invoke(() => UpdateLines_OnPlotsUpdated(source, f));
            _viewModel.PlotsListChanged += (source, f) => Dispatcher.Invoke(() => UpdateLines_OnPlotsUpdated(source, f));
            _viewModel.PlotsListEmpty += (source, f) => Dispatcher.Invoke(() => MainChartCanvas_OnPlotsListEmpty(source, f));
            // Key events reach the canvas only while it has keyboard focus, which a left click
            // gives it.
            MainChartCanvas.MouseDown += MainChartCanvas_MouseDown;
            MainChartCanvas.MouseUp += MainChartCanvas_MouseUp;
            MainChartCanvas.MouseMove += MainChartCanvas_MouseMove;
            MainChartCanvas.KeyDown += MainChartCanvas_KeyDown;
            MainChartCanvas.KeyUp += MainChartCanvas_KeyUp;
            MainChartCanvas.SizeChanged += MainChartCanvas_SizeChanged;
        }

        private void MainChartCanvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (_alternateView)
            {
                // Alt arrives as Key.System with the real key in SystemKey. Releasing it leaves
                // the difference view, and the rebuild makes the labels show time from the first
                // sample again.
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    _alternateView = false;
                    UpdateLines_OnPlotsUpdated(sender, e);
                }
            }
        }

        private void MainChartCanvas_OnPlotsListEmpty(object sender, System.EventArgs e)
        {
            // Both cursors are dropped rather than rebuilt, so a later click starts over with a
            // new left cursor.
            MainChartCanvas.Children.Remove(LeftLine);
            LeftLine = null;

            MainChartCanvas.Children.Remove(RightLine); ;
            RightLine = null;
        }

        private void UpdateLines_OnPlotsUpdated(object sender, System.EventArgs e)
        {
            // The right cursor is rebuilt first, while LeftLine still holds the existing left
            // cursor, which ConstructDataLine reads for the right cursor's Alt-view label. Only
            // cursors already in the live element tree are rebuilt, and each keeps its selection.
            if (RightLine?.IsLoaded == true)
            {
                var oldSelected = RightLine.IsSelected;
                var oldPos = RightLine.GetPosition();
                MainChartCanvas.Children.Remove(RightLine);
                RightLine = null;

                // A position of 5 or less is taken as unset and moved to the matching margin: the
                // right cursor goes to ActualWidth - RIGHT_MARGIN (786 on an 800-wide canvas), the
                // left one to LEFT_MARGIN.
                if(oldPos <= 5)
                {
                    oldPos = MainChartCanvas.ActualWidth - RIGHT_MARGIN;
                }
              
                RightLine = ConstructDataLine(oldPos, false);
                RightLine.IsSelected = oldSelected;
                MainChartCanvas.Children.Add(RightLine);
            }
            if (LeftLine?.IsLoaded == true)
            {
                var oldSelected = LeftLine.IsSelected;
                var oldPos = LeftLine.GetPosition();
                MainChartCanvas.Children.Remove(LeftLine);

                if(oldPos <= 5)
                {
                    oldPos = LEFT_MARGIN;
                }

                LeftLine = ConstructDataLine(oldPos, true);
                LeftLine.IsSelected = oldSelected;
                MainChartCanvas.Children.Add(LeftLine);
            }
        }

        private void MainChartCanvas_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var oldChartWidth = e.PreviousSize.Width;
            var newChartWidth = e.NewSize.Width;

            // Cursors keep their share of the canvas width: offset = p / (W - p) and p' = W' *
            // offset / (1 + offset) reduce to p' = W' * p / W. For example, p = 200 on W = 800
            // gives offset 1/3, and on W' = 400 gives p' = 100.
            if (LeftLine?.IsLoaded == true)
            {
                var oldLeftPos = LeftLine.GetPosition();
                var offset = oldLeftPos / (oldChartWidth - oldLeftPos);
                var newLeftPos = newChartWidth * offset / (1 + offset);
                var oldLeftSelected = LeftLine.IsSelected;
                MainChartCanvas.Children.Remove(LeftLine);
                LeftLine = ConstructDataLine(newLeftPos, true);
                LeftLine.IsSelected = oldLeftSelected;
                MainChartCanvas.Children.Add(LeftLine);
            }

            // The left cursor has already moved, so in the Alt view the right cursor's difference
            // label uses the left cursor's new position.
            if (RightLine?.IsLoaded == true)
            {
                var oldRightPos = RightLine.GetPosition();
                var offset = oldRightPos / (oldChartWidth - oldRightPos);
                var newRightPos = newChartWidth * offset / (1 + offset);
                var oldRightSelected = RightLine.IsSelected;
                MainChartCanvas.Children.Remove(RightLine);
                RightLine = ConstructDataLine(newRightPos, false);
                RightLine.IsSelected = oldRightSelected;
                MainChartCanvas.Children.Add(RightLine);
            }
        }

        private void MainChartCanvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete removes whichever cursors are selected; a later click recreates them under
            // the rules in MouseDown.
            if (e.Key == Key.Delete)
            {
                if (LeftLine?.IsSelected == true)
                {
                    MainChartCanvas.Children.Remove(LeftLine);
                    LeftLine = null;
                }

                if (RightLine?.IsSelected == true)
                {
                    MainChartCanvas.Children.Remove(RightLine);
                    RightLine = null;
                }
            }

            // A step that would cross the limit is ignored rather than clamped. For example, a
            // left cursor 3 units from LEFT_MARGIN with a 4-unit step stays put.
            if (e.Key == Key.Left)
            {
                if (LeftLine?.IsSelected == true)
                {
                    var plotModel = FirstPlotModel();
                    double XOrign = LeftLine.GetPosition();
                    var offset = PlotModelExtension.GetXInterval(plotModel);
                    var newPos = XOrign - offset;

                    if (newPos >= LEFT_MARGIN)
                    {
                        MainChartCanvas.Children.Remove(LeftLine);
                        LeftLine = ConstructDataLine(newPos, true);
                        LeftLine.IsSelected = true;
                        MainChartCanvas.Children.Add(LeftLine);
                    }                        
                }

                if (RightLine?.IsSelected == true)
                {
                    var plotModel = FirstPlotModel();
                    double XOrign = RightLine.GetPosition();
                    // maxOffset here is the lowest position the right cursor may take: the left
                    // cursor's position, or LEFT_MARGIN when there is none.
                    double maxOffset = LeftLine?.GetPosition() ?? LEFT_MARGIN;
                    var offset = PlotModelExtension.GetXInterval(plotModel);
                    var newPos = XOrign - offset;

                    if (newPos >= maxOffset)
                    {
                        MainChartCanvas.Children.Remove(RightLine);
                        RightLine = ConstructDataLine(newPos, false);
                        RightLine.IsSelected = true;
                        MainChartCanvas.Children.Add(RightLine);
                    }                        
                }
            }
            if (e.Key == Key.Right)
            {
                if (LeftLine?.IsSelected == true)
                {
                    var plotModel = FirstPlotModel();
                    double XOrign = LeftLine.GetPosition();
                    // Stepping right, the left cursor may go up to the right cursor, or to
                    // ActualWidth - RIGHT_MARGIN when there is none.
                    double maxOffset = RightLine?.GetPosition() ?? MainChartCanvas.ActualWidth - RIGHT_MARGIN;
                    var offset = PlotModelExtension.GetXInterval(plotModel);
                    var newPos = XOrign + offset;
                    if (newPos <= maxOffset)
                    {
                        MainChartCanvas.Children.Remove(LeftLine);
                        LeftLine = ConstructDataLine(newPos, true);
                        LeftLine.IsSelected = true;
                        MainChartCanvas.Children.Add(LeftLine);
                    }                   
                }

                if (RightLine?.IsSelected == true)
                {
                    var plotModel = FirstPlotModel();
                    double XOrign = RightLine.GetPosition();
                    var offset = PlotModelExtension.GetXInterval(plotModel);
                    var newPos = XOrign + offset;
                    if (newPos <= MainChartCanvas.ActualWidth - RIGHT_MARGIN)
                    {
                        MainChartCanvas.Children.Remove(RightLine);
                        RightLine = ConstructDataLine(newPos, false);
                        RightLine.IsSelected = true;
                        MainChartCanvas.Children.Add(RightLine);
                    }                        
                }
            }
            // The !_alternateView check keeps key auto-repeat from rebuilding again while Alt
            // stays down. The view starts only when both cursors exist, as the right cursor's
            // label then reads LeftLine.
            if (!_alternateView)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    if (LeftLine != null && RightLine != null)
                    {
                        _alternateView = true;
                        UpdateLines_OnPlotsUpdated(sender, e);
                    }
                }
            }

            // Every key is marked handled, whether acted on or not, so none travels further up the
            // element tree.
            e.Handled = true;
        }

        private void MainChartCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Only a cursor whose Dragable was set by MouseDown follows the pointer, the right one
            // checked first; the left one is frozen in the Alt view.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(MainChartCanvas);
                if (RightLine?.Dragable ?? false)
                {
                    var minPos = LeftLine?.GetPosition() ?? LEFT_MARGIN;
                    var maxPos = MainChartCanvas.ActualWidth - RIGHT_MARGIN;
                    // A pointer outside the allowed span is ignored, so the cursor stays at its
                    // last accepted spot instead of being pinned to the limit.
                    if (minPos > position.X || position.X > maxPos)
                        return;

                    // The replacement is a new object, so Dragable and IsSelected are set again to
                    // keep the drag going on the next move.
                    MainChartCanvas.Children.Remove(RightLine);
                    RightLine = ConstructDataLine(position.X, false);
                    RightLine.IsSelected = true;
                    RightLine.Dragable = true;
                    MainChartCanvas.Children.Add(RightLine);
                } 
                else if (LeftLine?.Dragable == true && !_alternateView)
                {                          
                    var minPos = LEFT_MARGIN;
                    var maxPos = RightLine?.GetPosition() ?? MainChartCanvas.ActualWidth - RIGHT_MARGIN;
                    if (minPos > position.X || position.X > maxPos)
                        return;

                    MainChartCanvas.Children.Remove(LeftLine);
                    LeftLine = ConstructDataLine(position.X, true);
                    LeftLine.IsSelected = true;
                    LeftLine.Dragable = true;
                    MainChartCanvas.Children.Add(LeftLine);
                }                                          
            }
        }

        private void MainChartCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The canvas takes the keyboard focus for its arrow and Delete keys; with no plot
                // shown there is nothing to measure.
                MainChartCanvas.Focus();
                if (SinusPlots.Items.Count == 0 && SquarePlots.Items.Count == 0)
                    return;
                Point position = e.GetPosition(MainChartCanvas);

                // Clicks in the margins do nothing. A click matching none of the cases below, such
                // as one away from both existing cursors, only clears the selection.
                if (position.X < LEFT_MARGIN || position.X > MainChartCanvas.ActualWidth - RIGHT_MARGIN)
                    return;

                // The left cursor is tested first, so a click near both grabs it. With cursors at
                // 100 and 110, a click at 106 is 6 from the left one and grabs it.
                if (LeftLine != null)
                {
                    var tmpPos = LeftLine.GetPosition();
                    if (Math.Abs(position.X - tmpPos) < DRAG_MARGIN)
                    {
                        LeftLine.Dragable = true;
                        LeftLine.IsSelected = true;
                        if (RightLine != null)
                        {
                            RightLine.IsSelected = false;
                            RightLine.Dragable = false;
                        }
                        return;
                    }
                    LeftLine.IsSelected = false;
                }

                if (RightLine != null)
                {
                    var tmpPos = RightLine.GetPosition();
                    if (Math.Abs(position.X - tmpPos) < DRAG_MARGIN)
                    {
                        RightLine.Dragable = true;
                        RightLine.IsSelected = true;
                        if (LeftLine != null)
                        {
                            LeftLine.IsSelected = false;
                            LeftLine.Dragable = false;
                        }
                        return;
                    }
                    RightLine.IsSelected = false;
                }

                // No lines exist -> create 'LeftLine'
                if (LeftLine == null && RightLine == null)
                {
                    LeftLine = ConstructDataLine(position.X, true);
                    MainChartCanvas.Children.Add(LeftLine);
                }
                // Left line exist but has lower X position than mouse position
                // -> create 'RightLine' (since left line already exist)
                else if (LeftLine != null && RightLine == null && LeftLine.GetPosition() < position.X)
                {
                    RightLine = ConstructDataLine(position.X, false);
                    MainChartCanvas.Children.Add(RightLine);
                }
                // Right line exist but has higher X position than mouse position
                // -> create 'LeftLine' (since right line already exist)
                else if (LeftLine == null && RightLine != null && RightLine.GetPosition() > position.X)
                {
                    LeftLine = ConstructDataLine(position.X, true);
                    MainChartCanvas.Children.Add(LeftLine);
                }
            }
        }

        private void MainChartCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any button ends dragging of both cursors, while selection is kept for the
            // arrow and Delete keys.
            if (LeftLine != null)
                LeftLine.Dragable = false;
            if (RightLine != null)
                RightLine.Dragable = false;
        }

        /// <summary>
        /// Builds a cursor at XPos with a time label and, unless suppressed, one value label per
        /// chart. The time is from the first sample, or right minus left cursor in the Alt view;
        /// uses the first analogue chart, else the first on/off chart.
        /// </summary>
        /// <summary>
        /// The first sine chart, or the first square chart when there is no sine chart.
        /// </summary>
        private OxyPlot.PlotModel FirstPlotModel()
        {
            return SinusPlots.Items.OfType<OxyPlot.PlotModel>().FirstOrDefault() ?? SquarePlots.Items.OfType<OxyPlot.PlotModel>().FirstOrDefault();
        }

        private DataLine ConstructDataLine(double XPos, bool IsLeft)
        {
            var dataLine = new DataLine
            {
                Stroke = System.Windows.Media.Brushes.Pink,
                StrokeThickness = 2,
                Height = MainChartCanvas.ActualHeight,
                ParentCanvas = MainChartCanvas
            };

            dataLine.SetPosition(XPos);

            double time = 0;
            if (_alternateView)
            {
                // In the Alt view the left cursor's label is 0. The right cursor's label is the
                // data-X gap between the samples nearest each cursor: nearest samples at 0.75 and
                // 0.25 give 0.5. Because this reads LeftLine, the left cursor must exist when a
                // right cursor is built here.
                if (!IsLeft)
                {
                    var plotModel = FirstPlotModel();

                    var (_, _, rightXValue, _) = plotModel.GetNearestPoint(XPos);
                    var (_, _, leftXValue, _) = plotModel.GetNearestPoint(LeftLine.GetPosition());

                    time = rightXValue - leftXValue;
                }
                dataLine.AddTimeDescription(time);
            }
            else
            {
                // Otherwise the label is time since the first sample of the first chart, snapped
                // to the nearest sample: a nearest sample at 1.25 with the first at 0.25 gives
                // 1.0.
                var plotModel = FirstPlotModel();

                var (_, _, XValue, _) = plotModel.GetNearestPoint(XPos);
                var xStart = plotModel.GetXStartValue();

                time = XValue - xStart;
                dataLine.AddTimeDescription(time);
            }
                
            if (!_suppressUpdates)
            {
                //Sinus
                var plotModels = SinusPlots.Items.OfType<OxyPlot.PlotModel>().ToArray();
                // Sine charts share SinusPlots' height equally below the header, and each label
                // sits 15% into its slice. Header 40, height 300 and three charts give slices of
                // 100, with the second chart's label at 100 + 40 + 15 = 155. With no charts the
                // division gives infinity or NaN, but the loop body never runs.
                var partialHeight = SinusPlots.ActualHeight / plotModels.Length;
                var start = Header.ActualHeight;
                for (int i = 0; i < plotModels.Length; ++i)
                {
                    //X Y SFrontTime Value
                    var (_, _, _, value) = plotModels[i].GetNearestPoint(XPos);
                    // The unit shown comes from each chart's axis keyed "ValueAxis".
                    var unit = plotModels[i].GetAxis("ValueAxis").Unit;
                    var indicator = new ValueIndicator(value, unit);
                    dataLine.AddDataDescription(indicator, partialHeight * i + start + partialHeight * 0.15, IsLeft);
                }

                //Square
                plotModels = SquarePlots.Items.OfType<OxyPlot.PlotModel>().ToArray();
                partialHeight = SquarePlots.ActualHeight / plotModels.Length;
                // Square charts stack below the sine block, with labels at the top of each slice.
                // A positive value gets the first text, and zero or below gets the second.
                start = SinusPlots.ActualHeight + Header.ActualHeight;
                for (int i = 0; i < plotModels.Length; ++i)
                {
                    //X Y SFrontTime Value
                    var (_, _, _, value) = plotModels[i].GetNearestPoint(XPos);             
                    var indicator = new ValueIndicator((value > 0) ? "Wysoki" : "Niski");            
                    dataLine.AddDataDescription(indicator, partialHeight * i + start, IsLeft);
                }
            }
            
            return dataLine;
        }

        #region Header
        /// <summary>
        /// Minimize, maximize/restore and close buttons of the window's own title bar.
        /// </summary>
        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // StateChanged fires for every state change, so the visible button matches the state
            // however it was changed.
            RefreshMaximizeRestoreButton();
        }

        private void RefreshMaximizeRestoreButton()
        {
            if (WindowState == WindowState.Maximized)
            {
                maximizeButton.Visibility = Visibility.Collapsed;
                restoreButton.Visibility = Visibility.Visible;
            }
            else
            {
                maximizeButton.Visibility = Visibility.Visible;
                restoreButton.Visibility = Visibility.Collapsed;
            }
        }

        private void DataSetGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click counts only on an element whose DataContext is a DataSet, which becomes the
            // view model's current selection.
            if(sender is FrameworkElement fe)
            {
                if(fe.DataContext is DataSet ds)
                {
                    _viewModel.CurrentlySelected = ds;
                }
            }
        }

        private void HierarchicalDataTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void MainTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }
    }
}
