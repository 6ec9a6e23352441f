// Stand-in for OxyPlot.Wpf (not served here): PlotView, a control that shows a PlotModel.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Shows Model: the model is updated and rendered onto this canvas (see CanvasRenderContext)
    /// whenever its size changes or the model is invalidated, from whatever thread. Mouse and
    /// keyboard input are not passed to the model.
    /// </summary>
    public class PlotView : Canvas, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView),
            new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue, (PlotModel)e.NewValue)));

        private bool _renderPending;
        private bool _updateData = true;

        public PlotView()
        {
            Background = Brushes.White;
            ClipToBounds = true;
            SizeChanged += (sender, e) => InvalidatePlot(false);
            Unloaded += (sender, e) => ((IPlotModel)Model)?.AttachPlotView(null);
            Loaded += (sender, e) => OnModelChanged(null, Model);
        }

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        PlotModel IPlotView.ActualModel => Model;
        Model IView.ActualModel => Model;
        IController IView.ActualController => null;
        OxyRect IView.ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        private void OnModelChanged(PlotModel oldModel, PlotModel newModel)
        {
            ((IPlotModel)oldModel)?.AttachPlotView(null);
            ((IPlotModel)newModel)?.AttachPlotView(this);
            InvalidatePlot(true);
        }

        /// <summary>
        /// Redraws once on the UI thread, however often it is asked to before that.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            lock (this)
            {
                _updateData |= updateData;
                if (_renderPending)
                    return;
                _renderPending = true;
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action(Render));
        }

        private void Render()
        {
            bool updateData;
            lock (this)
            {
                updateData = _updateData;
                _updateData = false;
                _renderPending = false;
            }
            Children.Clear();
            var model = Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                _updateData |= updateData;
                return;
            }
            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Update(updateData);
                ((IPlotModel)model).Render(new CanvasRenderContext(this), new OxyRect(0, 0, ActualWidth, ActualHeight));
            }
        }

        public void HideTracker() { }
        public void ShowTracker(TrackerHitResult trackerHitResult) { }
        public void HideZoomRectangle() { }
        public void ShowZoomRectangle(OxyRect rectangle) { }
        public void SetCursorType(CursorType cursorType) { }
        public void SetClipboardText(string text) => Clipboard.SetText(text);
    }
}
