using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarModels;
using IxvoNix.ViewModels.Concrete.Modules.ARNT;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using static IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarEnums;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.ARNT.CalendarViews
{
    public partial class CalendarChartView : UserControl
    {
        #region Constants and fields

        /// <summary>
        /// Height of the voltage axis in kV: the chart shows Offset up to Offset + 25, so each
        /// pixel conversion below divides by this span.
        /// </summary>
        private const double MAX_VOLTAGE = 25;
        /// <summary>
        /// Y-axis tick spacing: 25 / 2.5 gives 10 intervals and 11 ticks, with a label on every
        /// second one, which is every 5 kV.
        /// </summary>
        private const double VOLTAGE_INCREMENT = 2.5;
        private const int SHORT_VALUE_LINE_LENGHT = 3;
        private const int LONG_VALUE_LINE_LENGHT = 6;
        private const int HOURS_IN_DAY = 24;
        private const int MINUTES_IN_HOUR = 60;
        private const int FIVE_MINUTE_SPANS_IN_DAY = 288;
        /// <summary>
        /// X-axis tick spacing in minutes: 1440 / 30 gives 48 intervals, with an hourly major tick
        /// on the even ones and a time label every two hours.
        /// </summary>
        private const int TIME_INCREMENT = 30;
        /// <summary>
        /// Extra vertical offset used only when ConnectAllPoints draws the preceding entry's level.
        /// </summary>
        private const int CHART_TOP_MARGIN = 45;
        /// <summary>
        /// Gap in pixels between a marker's Canvas position and the pixel of its value: Left sits
        /// POINT_RADIUS left of the time's x, and the bottom edge sits POINT_RADIUS below the
        /// voltage's y.
        /// </summary>
        private const int POINT_RADIUS = 5;

        private readonly Brush CONNECTING_LINE_COLOR = Brushes.Black;

        /// <summary>
        /// Markers now on the chart, in insertion order; it must stay paired with the EntryPoint
        /// children of ChartCanvas, since hit tests only accept markers found here and
        /// ConnectAllPoints draws from their XPos/YPos.
        /// </summary>
        private List<EntryPoint> _entriesPoints;
        /// <summary>
        /// Selected marker, which is also the one a left-button drag moves; null when nothing is
        /// selected.
        /// </summary>
        private EntryPoint _currentPoint;

        /// <summary>
        /// Set by a right click on a marker and cleared by left or middle clicks; while it is true,
        /// mouse moves don't drag the selection.
        /// </summary>
        private bool _isContextMenuOpen;

        /// <summary>
        /// Position and marker under the last right click, kept for the context menu handlers that
        /// run afterwards.
        /// </summary>
        private Point _rightButtonClickPoint;
        private EntryPoint _rightButtonClickEntry;

        /// <summary>
        /// Group and entries collection this control is subscribed to; the constructor starts them
        /// as empty instances, and SubscribeToEntries swaps them, unhooking the old ones first.
        /// </summary>
        private CalendarEntriesGroup _currentGroup;
        private SafeObservableCollection<Core.ConcreteModels.MLG.ARNT.CalendarEntry> _currentEntries;
        private ARNTCalendarViewModel _viewModel;

        
        #endregion

        /// <summary>
        /// Raised once CurrentEntry has been set to the entry to add or delete; Loaded subscribes
        /// the control's own handlers, which forward to view model commands.
        /// </summary>
        public event EventHandler AddRequest;
        public event EventHandler DeleteRequest;

        #region Constructors

        public CalendarChartView()
        {
            InitializeComponent();

            _currentEntries = new SafeObservableCollection<Core.ConcreteModels.MLG.ARNT.CalendarEntry>();
            _currentGroup = new CalendarEntriesGroup();

            _entriesPoints = new List<EntryPoint>();

            // View-model hooks are attached in Loaded, not here, because they need the view model
            // taken from DataContext there.
            Loaded += CalendarChartViewLoaded;
            Unloaded += CalendarChartViewUnloaded;
        }

        private void CalendarChartViewLoaded(object sender, RoutedEventArgs e)
        {
            // For any other DataContext nothing is hooked and the chart stays empty. Loaded can
            // fire again after Unloaded, which is why Unloaded detaches everything attached here.
            if (DataContext is ARNTCalendarViewModel viewModel)
            {
                _viewModel = viewModel;
                _viewModel.PropertyChanged += _viewModel_PropertyChanged;
                AddRequest += CalendarChartViewAddRequest;
                DeleteRequest += CalendarChartViewDeleteRequest;

                SizeChanged += CalendarChartViewSizeChanged;

                ChartCanvas.MouseDown += ChartCanvas_MouseDown;
                ChartCanvas.MouseUp += ChartCanvas_MouseUp;
                ChartCanvas.MouseMove += ChartCanvas_MouseMove;

                // Markers are built first; ReloadChart then draws the axes and repositions the
                // markers for the canvas's current size.
                EntriesGroupChanged(_viewModel.CurrentGroup);
                ReloadChart();
            }
        }

        private void CalendarChartViewUnloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= _viewModel_PropertyChanged;
            }

            if (_currentEntries != null)
            {
                _currentEntries.CollectionChanged -= CurrentEntriesPropertyChanged;
            }

            if (_currentGroup != null)
            {
                _currentGroup.PropertyChanged -= CurrentGroupPropertyChanged;
            }

            AddRequest -= CalendarChartViewAddRequest;
            DeleteRequest -= CalendarChartViewDeleteRequest;
            SizeChanged -= CalendarChartViewSizeChanged;

            ChartCanvas.MouseDown -= ChartCanvas_MouseDown;
            ChartCanvas.MouseUp -= ChartCanvas_MouseUp;
            ChartCanvas.MouseMove -= ChartCanvas_MouseMove;
        }

        /// <summary>
        /// Pixel positions depend on the canvas size, so a resize recomputes them from the stored
        /// values.
        /// </summary>
        private void CalendarChartViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReloadChart();
        }

        private void CalendarChartViewAddRequest(object sender, EventArgs e)
        {
            // The command gets no parameter; the entry to add is the CurrentEntry that
            // AddNewEntry(Point) set just before raising AddRequest.
            _viewModel.AddNewEntryCommand.Execute(null);
        }

        private void CalendarChartViewDeleteRequest(object sender, EventArgs e)
        {
            // CurrentEntry here is the entry that DeleteEntry or DeleteEntryDuplication pointed it
            // at just before raising DeleteRequest.
            _viewModel.DeleteEntryCommand.Execute(_viewModel.CurrentEntry);
        }

        #endregion

        #region Mouse events

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a replaced CurrentGroup is handled here; changes inside the group arrive
            // through the handlers SubscribeToEntries attaches.
            if (e.PropertyName == nameof(_viewModel.CurrentGroup))
            {
                EntriesGroupChanged(_viewModel.CurrentGroup);
            }
        }

        private void ChartCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag needs a selected marker, the left button held and no open context menu; the
            // whole step line is redrawn on each move so it follows the marker.
            if (_currentPoint != null && !_isContextMenuOpen && e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(ChartCanvas);

                RepositionPoint(_currentPoint, point);
                ConnectAllPoints();
            }
        }

        private void ChartCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void ChartCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(ChartCanvas);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _isContextMenuOpen = false;

                // The hit test finds the visual under the cursor, FindParent climbs to the
                // EntryPoint that contains it, and Contains rejects markers this chart doesn't
                // own.
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(ChartCanvas, point);
                if (hitTestResult.VisualHit != null)
                {
                    EntryPoint entryPoint = FindParent<EntryPoint>(hitTestResult.VisualHit);

                    if (entryPoint != null)
                    {

                        if (_entriesPoints.Contains(entryPoint))
                        {
                            // Selecting may instead delete the previous selection if it shares a
                            // five-minute slot with another marker; see ChangeSelectedEntry.
                            ChangeSelectedEntry(entryPoint);

                            return;
                        }
                    }

                    // Clicking empty canvas clears the selection, which resets CurrentEntry to a
                    // fresh prototype clone.
                    ChangeSelectedEntry(null);
                }
            }
            else if (e.ChangedButton == MouseButton.Right && e.RightButton == MouseButtonState.Pressed)
            {
                // Stored so the add menu item creates the entry where the right click happened,
                // not where the menu item is clicked.
                _rightButtonClickPoint = point;
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(ChartCanvas, point);
                if (hitTestResult.VisualHit != null)
                {
                    EntryPoint entryPoint = FindParent<EntryPoint>(hitTestResult.VisualHit);

                    if (entryPoint != null)
                    {

                        if (_entriesPoints.Contains(entryPoint))
                        {
                            _isContextMenuOpen = true;

                            // Makes the targeted-marker menu element visible and hides the other;
                            // the branch below does the reverse for a click on empty canvas.
                            TargetVisibilityBinding.Visibility = Visibility.Visible;
                            NoTargetVisibilityBinding.Visibility = Visibility.Hidden;

                            _rightButtonClickEntry = entryPoint;
                            ChangeSelectedEntry(entryPoint);

                            return;
                        }

                    }

                    _isContextMenuOpen = false;

                    TargetVisibilityBinding.Visibility = Visibility.Hidden;
                    NoTargetVisibilityBinding.Visibility = Visibility.Visible;

                    _rightButtonClickEntry = null;
                    ChangeSelectedEntry(null);
                }
            }
            else if (e.ChangedButton == MouseButton.Middle)
            {
                // A middle click adds at the cursor with no menu; the selection is cleared first,
                // so the previous selection gets its duplicate check.
                ChangeSelectedEntry(null);
                _isContextMenuOpen = false;

                AddNewEntry(point);
            }


        }

        #endregion

        #region Events subscribers

        private void AddNewPointClick(object sender, RoutedEventArgs e)
        {
            AddNewEntry(_rightButtonClickPoint);
        }

        private void DeletePointClick(object sender, RoutedEventArgs e)
        {
            DeleteEntry(_rightButtonClickEntry);
        }

        /// <summary>
        /// Changes the coil type of CurrentEntry, which is the selected marker's entry or, with
        /// nothing selected, a prototype clone; the sending menu item picks the type, and any other
        /// sender throws.
        /// </summary>
        private void ChangeCoilMeasurementTypeClick(object sender, RoutedEventArgs e)
        {
            if (sender == SN1MenuItem)
            {
                _viewModel.CurrentEntry.CoilMeasurementType = COIL_MEASUREMENT_TYPE.SN1;
            }
            else if (sender == SN2MenuItem)
            {
                _viewModel.CurrentEntry.CoilMeasurementType = COIL_MEASUREMENT_TYPE.SN2;
            }
            else if (sender == HighMenuItem)
            {
                _viewModel.CurrentEntry.CoilMeasurementType = COIL_MEASUREMENT_TYPE.HIGH_VOLTAGE;
            }
            else
            {
                throw new ArgumentException("Invalid event source");
            }
        }

        #endregion

        #region Methods

        #region Services

        private void EntriesGroupChanged(CalendarEntriesGroup group)
        {
            // A null group is ignored, which leaves the old subscriptions and markers in place.
            if (group != null)
            {
                SubscribeToEntries(group);

                // Invoke runs the rebuild synchronously on the application's UI thread, where WPF
                // elements must be changed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ReloadEntries(group.Entries.ToList());
                });
            }
        }

        /// <summary>
        /// Moves both subscriptions: the old group and collection are unhooked before the new ones
        /// are hooked, so passing the same group again doesn't attach a handler twice.
        /// </summary>
        private void SubscribeToEntries(CalendarEntriesGroup entry)
        {
            if (_currentEntries != null)
            {
                _currentEntries.CollectionChanged -= CurrentEntriesPropertyChanged;
            }

            if (_currentGroup != null)
            {
                _currentGroup.PropertyChanged -= CurrentGroupPropertyChanged;
            }

            _currentGroup = entry;
            // A null group leaves both fields null, so later calls skip the unhooking.
            _currentEntries = entry?.Entries;

            if (_currentGroup != null)
            {
                // A whole new Entries collection on the group arrives here, not as a collection
                // change.
                _currentGroup.PropertyChanged += CurrentGroupPropertyChanged;
            }

            if (_currentEntries != null)
            {
                _currentEntries.CollectionChanged += CurrentEntriesPropertyChanged;
            }
        }

        /// <summary>
        /// Any change to the collection, whether add, remove, replace or reset, rebuilds all
        /// markers from the view model's current group instead of applying the single change.
        /// </summary>
        private void CurrentEntriesPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_viewModel.CurrentGroup?.Entries != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ReloadEntries(_viewModel.CurrentGroup.Entries.ToList());
                });

            }
            else
            {
                // With no current group or entries, the sender is no longer shown, so the handler
                // detaches itself from it.
                if (sender is SafeObservableCollection<Core.ConcreteModels.MLG.ARNT.CalendarEntry> ents)
                {
                    ents.CollectionChanged -= CurrentEntriesPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Runs when the group gets a whole new Entries collection: markers are rebuilt from it and
        /// the collection subscription moves from the old instance to the new one.
        /// </summary>
        private void CurrentGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.CurrentGroup.Entries))
            {
                ReloadEntries(_viewModel.CurrentGroup.Entries.ToList());

                if (_currentEntries != null)
                {
                    _currentEntries.CollectionChanged -= CurrentEntriesPropertyChanged;
                }

                _currentEntries = _viewModel.CurrentGroup.Entries;
                _currentEntries.CollectionChanged += CurrentEntriesPropertyChanged;
            }
        }

        private void ReloadEntries(List<Core.ConcreteModels.MLG.ARNT.CalendarEntry> entries)
        {
            // Clearing the canvas also drops every Line; ConnectAllPoints redraws them once the
            // markers are back.
            RemoveAllPoints();

            foreach (var entry in entries)
            {
                AddNewEntry(entry);
            }

            ConnectAllPoints();
        }

        private void ReloadChart()
        {
            // Axes are redrawn first, then old lines are removed, markers are moved from their
            // stored values to the current size, and lines are redrawn between the new positions.
            ConstructXAxis();
            ConstructYAxis();

            RemoveAllOfType<Line>(ChartCanvas.Children);

            _entriesPoints.ForEach((point) =>
            {
                RepositionPoint(point);
            });

            ConnectAllPoints();
        }

        private void AddNewEntry(Point point)
        {
            // Turns a canvas pixel into a new entry. With Offset 0 and a 250 × 1440 canvas, y = 50
            // gives 25 - 50 × 25 / 250 = 20 kV and x = 725 gives 725 minutes.
            var maxVol = MAX_VOLTAGE + _viewModel.RepresentedCalendar.Offset;
            var minVol = _viewModel.RepresentedCalendar.Offset;

            double voltage = maxVol - point.Y * (maxVol - minVol) / ChartCanvas.ActualHeight;
            double time = point.X * HOURS_IN_DAY * MINUTES_IN_HOUR / ChartCanvas.ActualWidth;

            voltage = MathUtils.LimitToRange(voltage, 0, maxVol);
            time = MathUtils.LimitToRange(time, 0, HOURS_IN_DAY * MINUTES_IN_HOUR);

            // The new entry is a deep clone of the group's prototype, so each field not set below
            // comes from the prototype.
            Core.ConcreteModels.MLG.ARNT.CalendarEntry calendarEntry = _viewModel.CurrentGroup.Prototype.DeepClone();
            // TargetVoltage is stored in tenths of a kV: 20 kV becomes 200, matching the divisions
            // by 10.0 in ConnectAllPoints.
            calendarEntry.TargetVoltage = Convert.ToInt32(voltage * 10);
            // Rounds to a multiple of five minutes with Math.Round's round-half-to-even: 722.5
            // minutes gives 144.5, then 144, then 720.
            int timeInt = Convert.ToInt32(5 * Math.Round((time / 5), 0));
            // The 1435 cap keeps the entry in the day's last five-minute slot: 1440 minutes
            // becomes 1435 and 287 spans, while 725 becomes 145 spans.
            calendarEntry.TotalFiveMinutesSpans = Convert.ToUInt16(MathUtils.LimitToRange(timeInt, 0, 1435) / 5);

            // CurrentEntry must be set before AddRequest, whose handler runs AddNewEntryCommand
            // without a parameter. No marker is created here; markers come only from
            // ReloadEntries.
            _viewModel.CurrentEntry = calendarEntry;

            AddRequest(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a marker for an existing entry and places it from the entry's Value and Time, the
        /// inverse of the pixel conversion. With Offset 0, height 250 and width 1440, Value 20 and
        /// Time 725 give Left 720 and Top 55 minus EntryPoint.HEIGHT.
        /// </summary>
        private void AddNewEntry(Core.ConcreteModels.MLG.ARNT.CalendarEntry calendarEntry)
        {
            EntryPoint entryPoint = new EntryPoint(calendarEntry);

            var maxVol = MAX_VOLTAGE + _viewModel.RepresentedCalendar.Offset;
            var minVol = _viewModel.RepresentedCalendar.Offset;

            double Y = (maxVol - entryPoint.Value) * ChartCanvas.ActualHeight / (maxVol - minVol) - EntryPoint.HEIGHT + POINT_RADIUS;
            double X = (entryPoint.Time) * ChartCanvas.ActualWidth / 1440 - POINT_RADIUS;

            Canvas.SetLeft(entryPoint, X);
            Canvas.SetTop(entryPoint, Y);

            // XPos and YPos mirror the Canvas position because ConnectAllPoints reads them instead
            // of the attached properties.
            entryPoint.XPos = X;
            entryPoint.YPos = Y;

            _entriesPoints.Add(entryPoint);
            ChartCanvas.Children.Add(entryPoint);
        }

        /// <summary>
        /// Deletes a marker that shares its five-minute slot with another. Selection fields are set
        /// directly, not through ChangeSelectedEntry, whose duplicate check would find this same
        /// point again and call back here without end.
        /// </summary>
        private void DeleteEntryDuplication(EntryPoint point)
        {
            if (point == null)
            {
                return;
            }

            // The marker leaves the list at once, so later duplicate checks skip it; its canvas
            // element stays until the next ReloadEntries clears the canvas.
            _entriesPoints.Remove(point);
            _currentPoint?.Deselect();

            _currentPoint = point;
            // CurrentEntry points at the duplicate's entry because the DeleteRequest handler
            // deletes CurrentEntry.
            _viewModel.CurrentEntry = point?.RepresentedEntry;

            DeleteRequest(this, EventArgs.Empty);

            _currentPoint = null;
            // Afterwards nothing is selected and CurrentEntry is a fresh prototype clone, the same
            // state ChangeSelectedEntry(null) leaves.
            _viewModel.CurrentEntry = _viewModel.CurrentGroup.Prototype.DeepClone();
        }

        /// <summary>
        /// Removes the marker from the list, selects it so CurrentEntry is its entry while
        /// DeleteRequest runs, then clears the selection. A null point does nothing.
        /// </summary>
        private void DeleteEntry(EntryPoint point)
        {
            if (point == null)
            {
                return;
            }

            _entriesPoints.Remove(point);
            ChangeSelectedEntry(point);

            DeleteRequest(this, EventArgs.Empty);

            ChangeSelectedEntry(null);
        }

        /// <summary>
        /// True when some other marker's entry has the same TotalFiveMinutesSpans, for example two
        /// entries at 145 spans (12:05); false for null or for a slot no other marker uses.
        /// </summary>
        private bool CheckForEntryDuplication(EntryPoint point)
        {
            if (point == null)
            {
                return false;
            }

            return _entriesPoints.Where((x) => x != point).Select((x) => x.RepresentedEntry.TotalFiveMinutesSpans).Contains
                (point.RepresentedEntry.TotalFiveMinutesSpans);
        }

        /// <summary>
        /// Before the selection moves, checks whether the marker being left, such as one just
        /// dragged, shares a five-minute slot with another; if so that marker is deleted, nothing
        /// is selected, and the requested point is not selected.
        /// </summary>
        private void ChangeSelectedEntry(EntryPoint point)
        {
            if (CheckForEntryDuplication(_currentPoint))
            {
                DeleteEntryDuplication(_currentPoint);

                return;
            }

            _currentPoint?.Deselect();
            _currentPoint = point;
            // CurrentEntry follows the selection: the marker's entry, or a new prototype clone
            // when nothing is selected, which is what the coil-type menu then edits.
            _viewModel.CurrentEntry = point != null ? point.RepresentedEntry : _viewModel.CurrentGroup.Prototype.DeepClone();
            _currentPoint?.Select();
        }

        private void RemoveAllPoints()
        {
            // Children are cleared on the UI thread through the control's Dispatcher, markers and
            // lines together.
            Dispatcher.Invoke(() =>
           {
               ChartCanvas.Children.Clear();
           });

            _entriesPoints.Clear();
        }

        private void RemoveAll()
        {
            // Iterates a copy because DeleteEntry removes each point from _entriesPoints during
            // the loop.
            foreach (var point in _entriesPoints.ToList())
            {
                DeleteEntry(point);
            }
        }

        /// <summary>
        /// Draws the step line. Marker positions are turned back into value pixels (XPos + radius,
        /// YPos + HEIGHT - radius) and sorted by x, since _entriesPoints is in insertion order.
        /// </summary>
        private void ConnectAllPoints()
        {
            // Every Line child is removed first so repeated redraws, such as during a drag, don't
            // pile up.
            RemoveAllOfType<Line>(ChartCanvas.Children);

            List<Point> points = _entriesPoints.Select(x => new Point(x.XPos + POINT_RADIUS, x.YPos + EntryPoint.HEIGHT - POINT_RADIUS)).OrderBy(point => point.X).ToList();

            var maxVol = MAX_VOLTAGE + _viewModel.RepresentedCalendar.Offset;
            var minVol = _viewModel.RepresentedCalendar.Offset;

            Core.ConcreteModels.MLG.ARNT.CalendarEntry calendarEntry = null;

            // With no markers, only the level of the group's preceding entry is drawn, as one line
            // across the whole width, and nothing at all when there is none.
            if (points.Count == 0)
            {
                if ((calendarEntry = _viewModel.CurrentGroup.GetPreceeding()) != null)
                {
                    // TargetVoltage is in tenths of a kV, so 200 is drawn at the 20 kV level,
                    // shifted by the marker offsets and CHART_TOP_MARGIN.
                    double preceedingY = (maxVol - calendarEntry.TargetVoltage / 10.0) * ChartCanvas.ActualHeight / (maxVol - minVol) - EntryPoint.HEIGHT + POINT_RADIUS + CHART_TOP_MARGIN;

                    Line horizontalLine = new Line()
                    {
                        X1 = 0,
                        Y1 = preceedingY,
                        X2 = ChartCanvas.ActualWidth,
                        Y2 = preceedingY,
                        StrokeThickness = 1,
                        Stroke = CONNECTING_LINE_COLOR,
                        Opacity = 0.9,
                        ToolTip = $"{calendarEntry.TargetVoltage / 10.0} kV"
                    };

                    ChartCanvas.Children.Add(horizontalLine);
                }
            }
            else
            {
                // The line starts at x = 0 at the preceding entry's level when there is one,
                // otherwise at the first marker's level, and runs on to the right edge at the last
                // marker's level.
                if ((calendarEntry = _viewModel.CurrentGroup.GetPreceeding()) != null)
                {
                    double preceedingY = (maxVol - calendarEntry.TargetVoltage / 10.0) * ChartCanvas.ActualHeight / (maxVol - minVol) - EntryPoint.HEIGHT + POINT_RADIUS + CHART_TOP_MARGIN;
                    points.Insert(0, new Point(0, preceedingY));
                }
                else
                {
                    points.Insert(0, new Point(0, points.First().Y));
                }

                points.Add(new Point(ChartCanvas.ActualWidth, points.Last().Y));

                // Each pair draws a horizontal segment at the left point's level up to the right
                // point's x, plus a vertical jump at that x when the levels differ. Example:
                // (0,100), (300,50), (W,50) gives 0→300 at y 100, a jump at 300 from 100 to 50,
                // then 300→W at 50.
                for (int i = 0; i < points.Count - 1; i++)
                {
                    // The tooltip turns the segment's y back into kV with one decimal, the inverse
                    // of the value-to-pixel formula.
                    Line horizontalLine = new Line()
                    {
                        X1 = points[i].X,
                        Y1 = points[i].Y,
                        X2 = points[i + 1].X,
                        Y2 = points[i].Y,
                        StrokeThickness = 1,
                        Stroke = CONNECTING_LINE_COLOR,
                        Opacity = 0.9,
                        ToolTip = $"{maxVol - points[i].Y * (maxVol - minVol) / ChartCanvas.ActualHeight:0.0} kV"
                    };

                    ChartCanvas.Children.Add(horizontalLine);

                    if (points[i].Y != points[i + 1].Y)
                    {
                        Line verticalLine = new Line()
                        {
                            X1 = points[i + 1].X,
                            Y1 = points[i].Y,
                            X2 = points[i + 1].X,
                            Y2 = points[i + 1].Y,
                            StrokeThickness = 1,
                            Stroke = CONNECTING_LINE_COLOR,
                            Opacity = 0.9,
                            ToolTip = $"{maxVol - points[i].Y * (maxVol - minVol) / ChartCanvas.ActualHeight:0.0} kV"
                        };

                        ChartCanvas.Children.Add(verticalLine);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the voltage axis from the top down: tick i sits i tenths of the height below the
        /// top and stands for maxVol - i × 2.5 kV.
        /// </summary>
        private void ConstructYAxis()
        {
            var maxVol = MAX_VOLTAGE + _viewModel.RepresentedCalendar.Offset;
            var minVol = _viewModel.RepresentedCalendar.Offset;

            YAxisCanvas.Children.Clear();

            double height = YAxisCanvas.ActualHeight;
            // maxVol - minVol equals MAX_VOLTAGE, so this is 10 and the loop draws 11 ticks, both
            // ends included.
            int linesCount = Convert.ToInt32((maxVol - minVol) / VOLTAGE_INCREMENT);
            double lineIncrement = height / linesCount;

            double yPos = 0;

            for (int i = 0; i <= linesCount; i++)
            {
                // Even ticks, every 5 kV, get a long tick, a faint gridline and a label, so with
                // Offset 0 tick 2 reads 20 kV; odd ticks get only a short tick.
                if (i % 2 == 0)
                {
                    Line mainLine = new Line()
                    {
                        Y1 = yPos,
                        Y2 = yPos,
                        X1 = 0,
                        X2 = LONG_VALUE_LINE_LENGHT,
                        Stroke = Brushes.Black,
                        StrokeThickness = 2,
                    };

                    // The gridline runs to negative x, leftward from the axis canvas across the
                    // chart's width.
                    Line lightLine = new Line()
                    {
                        Y1 = yPos,
                        Y2 = yPos,
                        X1 = 0,
                        X2 = -ChartCanvas.ActualWidth,
                        Stroke = Brushes.Black,
                        Opacity = 0.2,
                        StrokeThickness = 1,
                    };

                    TextBlock label = new TextBlock()
                    {
                        Text = $"{maxVol - i * VOLTAGE_INCREMENT} kV",
                        Height = 20,
                        VerticalAlignment = VerticalAlignment.Center
                    };

                    Canvas.SetLeft(label, 15);
                    Canvas.SetTop(label, yPos - label.Height / 2 + 1);

                    YAxisCanvas.Children.Add(mainLine);
                    YAxisCanvas.Children.Add(lightLine);
                    YAxisCanvas.Children.Add(label);
                }
                else
                {
                    Line shortLine = new Line()
                    {
                        Y1 = yPos,
                        Y2 = yPos,
                        X1 = 0,
                        X2 = SHORT_VALUE_LINE_LENGHT,
                        Stroke = Brushes.Black,
                        StrokeThickness = 1,
                    };

                    YAxisCanvas.Children.Add(shortLine);
                }

                yPos += lineIncrement;
            }
        }

        #endregion

        /// <summary>
        /// Builds the time axis left to right with 49 ticks for 48 half-hour intervals.
        /// </summary>
        private void ConstructXAxis()
        {
            XAxisCanvas.Children.Clear();

            double width = XAxisCanvas.ActualWidth;
            int linesCount = Convert.ToInt32(HOURS_IN_DAY * MINUTES_IN_HOUR / TIME_INCREMENT);
            double lineIncrement = width / linesCount;

            double xPos = 0;

            for (int i = 0; i <= linesCount; i++)
            {
                if (i % 2 == 0)
                {
                    Line mainLine = new Line()
                    {
                        X1 = xPos,
                        X2 = xPos,
                        Y1 = 0,
                        Y2 = LONG_VALUE_LINE_LENGHT,
                        Stroke = Brushes.Black,
                        StrokeThickness = 2,
                    };

                    // A negative Y2 draws the gridline upward from the axis canvas across the
                    // chart's height.
                    Line lightLine = new Line()
                    {
                        X1 = xPos,
                        X2 = xPos,
                        Y1 = 0,
                        Y2 = -ChartCanvas.ActualHeight,
                        Stroke = Brushes.Black,
                        Opacity = 0.2,
                        StrokeThickness = 1,
                    };

                    // Every fourth tick is a two-hour mark: i = 4 gives 120 minutes, shown as
                    // 02:00, and the last tick, i = 48, reads 24:00.
                    if (i % 4 == 0)
                    {
                        int hours = i * TIME_INCREMENT / MINUTES_IN_HOUR;
                        int mins = i * TIME_INCREMENT % MINUTES_IN_HOUR;

                        TextBlock label = new TextBlock()
                        {
                            Text = $"{hours:D2}:{mins:D2}",
                            Width = 30,
                            VerticalAlignment = VerticalAlignment.Center
                        };

                        Canvas.SetLeft(label, xPos - label.Width / 2);
                        Canvas.SetTop(label, 20);

                        XAxisCanvas.Children.Add(label);
                    }

                    XAxisCanvas.Children.Add(mainLine);
                    XAxisCanvas.Children.Add(lightLine);
                }
                else
                {
                    // Half-hour ticks are as long as hourly ones but thinner.
                    Line shortLine = new Line()
                    {
                        X1 = xPos,
                        X2 = xPos,
                        Y1 = 0,
                        Y2 = LONG_VALUE_LINE_LENGHT,
                        Stroke = Brushes.Black,
                        StrokeThickness = 1,
                    };

                    XAxisCanvas.Children.Add(shortLine);
                }

                xPos += lineIncrement;
            }
        }

        /// <summary>
        /// Moves a dragged marker to the cursor and writes the matching voltage and time into it.
        /// </summary>
        private void RepositionPoint(EntryPoint entry, Point point)
        {
            var maxVol = MAX_VOLTAGE + _viewModel.RepresentedCalendar.Offset;
            var minVol = _viewModel.RepresentedCalendar.Offset;

            // The marker's x stops at 1435/1440 of the width, the start of the last five-minute
            // slot; on a 1440-pixel canvas, dragging to x = 1500 leaves Left at 1430.
            double maxX = (24.0 * 60.0 - 5.0) / (24.0 * 60.0) * ChartCanvas.ActualWidth;

            double tmpX = MathUtils.LimitToRange(point.X, 0, maxX) - POINT_RADIUS;
            double tmpY = MathUtils.LimitToRange(point.Y, 0, ChartCanvas.ActualHeight) - EntryPoint.HEIGHT + POINT_RADIUS;

            // Voltage comes from the unclamped cursor y and is then limited to the chart range, so
            // dragging above the top still gives maxVol.
            double voltage = maxVol - point.Y * (maxVol - minVol) / ChartCanvas.ActualHeight;
            voltage = MathUtils.LimitToRange(voltage, minVol, maxVol);
            double time = point.X * HOURS_IN_DAY * MINUTES_IN_HOUR / ChartCanvas.ActualWidth;

            voltage = MathUtils.LimitToRange(voltage, 0, maxVol);
            time = MathUtils.LimitToRange(time, 0, HOURS_IN_DAY * MINUTES_IN_HOUR);

            // ChangeValue gets kV and ChangeTime gets minutes of the day.
            entry.ChangeValue(voltage);
            entry.ChangeTime(time);

            Canvas.SetLeft(entry, tmpX);
            Canvas.SetTop(entry, tmpY);

            entry.XPos = tmpX;
            entry.YPos = tmpY;
        }

        /// <summary>
        /// Recomputes a marker's Canvas position from its stored Value and Time after a resize,
        /// with the same formulas as AddNewEntry(CalendarEntry).
        /// </summary>
        private void RepositionPoint(EntryPoint entry)
        {
            var maxVol = MAX_VOLTAGE + _viewModel.RepresentedCalendar.Offset;
            var minVol = _viewModel.RepresentedCalendar.Offset;

            double Y = (maxVol - entry.Value) * ChartCanvas.ActualHeight / (maxVol - minVol) - EntryPoint.HEIGHT + POINT_RADIUS;
            double X = (entry.Time) * ChartCanvas.ActualWidth / (HOURS_IN_DAY * MINUTES_IN_HOUR) - POINT_RADIUS;

            Canvas.SetLeft(entry, X);
            Canvas.SetTop(entry, Y);

            entry.XPos = X;
            entry.YPos = Y;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Walks up the visual tree from the child's parent and returns the first ancestor of type
        /// T, or null at the root; the child itself is not tested.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
            {
                return null;
            }

            if (parentObject is T parent)
            {
                return parent;
            }

            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Collects matches first and removes them afterwards, so the collection isn't changed
        /// while it is being enumerated.
        /// </summary>
        public static void RemoveAllOfType<T>(UIElementCollection children) where T : UIElement
        {
            List<T> toRemove = new List<T>();

            foreach (var elem in children)
            {
                if ((elem as UIElement) is T)
                {
                    toRemove.Add((T)elem);
                }
            }

            foreach (var elem in toRemove)
            {
                children.Remove(elem);
            }
        }
        #endregion
    }
}
