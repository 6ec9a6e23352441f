/*
 * Loads recordings from a removable drive, a configuration file or a generator through an
 * IDataCenter, and shows each data set the user toggles as an OxyPlot model in an analog or binary
 * plot collection. DisplayedSets pairs each shown set with its model and is the record used to
 * toggle, recolor and clear plots. Toggling runs on a pool thread under _displayLock, while loaded
 * data is applied through the WPF dispatcher. A change on any plot's time axis zooms every plot to
 * the same range, and a flag stops the resulting axis events from echoing back. Replacing the
 * selected recording clears every plot.
 */
using Common.Library;
using OxyPlot;
using OxyPlot.Axes;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Recordings;
using IxvoNix.Belroto.Plotters;
using IxvoNix.Belroto.Strategies.CZAZSZ;
using IxvoNix.Belroto.Strategies.Interfaces;
using IxvoNix.Belroto.Utils;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IxvoNix.Belroto
{
    /// <summary>
    /// Exposes plot collections, commands and events to a view; the events tell it when plots are
    /// added, removed, rescaled or all gone.
    /// </summary>
    public class BelrotoViewModel : ViewModelBase
    {

        /// <summary>
        /// Upper bound on analog plots shown at once; once 8 are shown, AddToDisplay refuses a
        /// ninth analog set and returns false.
        /// </summary>
        private readonly int MAX_ANALOG_PLOTS = 8;

        /// <summary>
        /// Upper bound on binary plots shown at once, checked the same way in AddToDisplay.
        /// </summary>
        private readonly int MAX_DIGITAL_PLOTS = 16;

        /// <summary>
        /// Models of ANALOG sets, filled by AddToDisplay and emptied by ClearDisplay.
        /// </summary>
        private ObservableCollection<PlotModel> _sinusPlots;
        public ObservableCollection<PlotModel> SinusPlots
        {
            get { return _sinusPlots; }
            set { SetProperty(ref _sinusPlots, value); }
        }
        private ObservableCollection<PlotModel> _squarePlots;
        public ObservableCollection<PlotModel> SquarePlots
        {
            get { return _squarePlots; }
            set { SetProperty(ref _squarePlots, value); }
        }

        private PlotController mainPlotController;
        public PlotController MainPlotController
        {
            get { return mainPlotController; }
            set { SetProperty(ref mainPlotController, value); }
        }

        private DataSet currentlySelected;
        public DataSet CurrentlySelected
        {
            get { return currentlySelected; }
            set { SetProperty(ref currentlySelected, value); }
        }

        private DriveInfo currentlySelectedDrive;
        public DriveInfo CurrentlySelectedDrive
        {
            get { return currentlySelectedDrive; }
            set { SetProperty(ref currentlySelectedDrive, value); }
        }

        /// <summary>
        /// Filter for the drive list built in the constructor: only removable drives are offered.
        /// </summary>
        private Func<DriveInfo, bool> isRemovable = (driveInfo) => driveInfo.DriveType == DriveType.Removable;

        private SafeObservableCollection<DriveInfo> drives;
        public SafeObservableCollection<DriveInfo> Drives
        {
            get { return drives; }
            set { SetProperty(ref drives, value); }
        }

        private List<Recording> recordings;
        public List<Recording> Recordings
        {
            get { return recordings; }
            set { SetProperty(ref recordings, value); }
        }

        private Recording selectedRecording;
        public Recording SelectedRecording
        {
            get { return selectedRecording; }
            // ClearDisplay runs on every assignment, even when SetProperty sees the same value, so
            // plots from a previous recording never stay on screen.
            set
            {
                SetProperty(ref selectedRecording, value);
                ClearDisplay();
            }
        }

        public ParameterizedRelayCommand<DataSet> ChangeSelectedCommand { get; }

        public ParameterizedRelayCommand<DataSet> ChangeColorCommand { get; }

        /// <summary>
        /// Wyświetla dane w postaci wykresów
        /// </summary>
        public ParameterizedRelayCommand<DataSet> DisplayDataCommand { get; }

        /// <summary>
        /// Odczytuje wszystkie pliki zapisane w rejestratorze
        /// </summary>
        public AsyncRelayCommand LoadDataFromSDCardCommand { get; }

        /// <summary>
        /// Odczytuje dane z pliku konfiguracji zapisanego na dysku
        /// </summary>
        public AsyncRelayCommand LoadDataFromFileCommand { get; }

        public AsyncRelayCommand SaveDataToFileCommand { get; }

        public AsyncRelayCommand GenerateDataCommand { get; }

        /// <summary>
        /// Each event starts with an empty delegate, so Invoke works with no subscribers and needs
        /// no null check.
        /// </summary>
        public event EventHandler PlotsUpdated = delegate { };

        public event EventHandler PlotsListChanged = delegate { };

        public event EventHandler PlotsListEmpty = delegate { };

        public event EventHandler<PlotChangeEventsArgs> PlotDisplayChanged = delegate { };



        /// <summary>
        /// Inicjalizuje nową instancję klasy <see cref="BelrotoViewModel"/> class.
        /// </summary>
        public BelrotoViewModel()
        {
            // The data center supplies the file, SD card and generation strategies used by the
            // commands.
            _currentDataCenter = new CZAZSZDataCenter();
            SinusPlots = new ObservableCollection<PlotModel>();
            SquarePlots = new ObservableCollection<PlotModel>();
            DisplayedSets = new List<(DataSet set, PlotModel model)>();



            // DisplayData runs on a pool thread and changes these collections, so each one gets
            // its own lock object for WPF bindings (where WPF is loaded; a test host has none).
            if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework"))
                EnableCollectionSynchronization();
            // A shared controller with the default left-button and left/right arrow key bindings
            // removed, so those inputs do nothing on the plots.
            MainPlotController = new PlotController();
            MainPlotController.UnbindMouseDown(OxyMouseButton.Left);
            MainPlotController.UnbindKeyDown(OxyKey.Left);
            MainPlotController.UnbindKeyDown(OxyKey.Right);
            Recordings = new List<Recording>();

            // DisplayData runs on the thread pool, so the command returns at once and plots are
            // added or removed later, one set at a time.
            DisplayDataCommand = new ParameterizedRelayCommand<DataSet>((set) => { Task.Run(() => { lock (_displayLock) DisplayData(set); }); });
            ChangeSelectedCommand = new ParameterizedRelayCommand<DataSet>(ChangeSelected);
            ChangeColorCommand = new ParameterizedRelayCommand<DataSet>(ChangeColor);
            LoadDataFromFileCommand = new AsyncRelayCommand(LoadDataFromFile);
            LoadDataFromSDCardCommand = new AsyncRelayCommand(LoadDataFromSDCardAsync);
            SaveDataToFileCommand = new AsyncRelayCommand(SaveDataToFile);
            GenerateDataCommand = new AsyncRelayCommand(GenerateDataAsync);
            // Drives are read once at construction; with no removable drive CurrentlySelectedDrive
            // is null and LoadDataFromSDCardAsync does nothing.
            Drives = new SafeObservableCollection<DriveInfo>(DriveInfo.GetDrives().Where(isRemovable));
            CurrentlySelectedDrive = Drives.FirstOrDefault();
        }

        /// <summary>
        /// Each collection gets its own lock object, which WPF uses when it reads the collection
        /// for a binding.
        /// </summary>
        private void EnableCollectionSynchronization()
        {
            BindingOperations.EnableCollectionSynchronization(SinusPlots, new object());
            BindingOperations.EnableCollectionSynchronization(SquarePlots, new object());
            BindingOperations.EnableCollectionSynchronization(DisplayedSets, new object());
        }

        private void ChangeColor(DataSet set)
        {
            // A set that is not shown yields the default tuple with both fields null, so the
            // branch is skipped.
            var result = DisplayedSets.FirstOrDefault(pair => pair.set == set);
            if (result.set != null || result.model != null)
            {
                // Only the first line series takes the new color; InvalidatePlot(false) redraws
                // without reloading the series data.
                var series = result.model.Series.OfType<OxyPlot.Series.LineSeries>().FirstOrDefault();
                series.Color = set.DataSetColor.PlotColor;

                result.model.InvalidatePlot(false);
            }
        }

        private void ChangeSelected(DataSet set)
        {
            CurrentlySelected = set;
        }

        /// <summary>
        /// Wyświetla wykres dla zadanego zestawu danych
        /// </summary>
        /// <param name="set">zestaw danych</param>
        private void DisplayData(DataSet set)
        {
            // Toggles a set: one not yet shown is plotted, one already shown is removed. Calls are
            // serialized by _displayLock, so two quick commands on one set cannot both add it.
            if (!DisplayedSets.Any(p => p.set == set))
            {
                // The model is built with the recording whose Packets hold the set's parent packet
                // (null when none matches), and TimeAxisChanged is passed so axis changes can be
                // synchronized.
                var model = PlotModelFactory.Get(Recordings.FirstOrDefault(x => x.Packets.Contains(set.Parent)), set, TimeAxisChanged);
                // IsDisplayed is false when the limit for the set's type was reached, so the view
                // can show the set as not plotted.
                set.IsDisplayed = AddToDisplay(set, model);
                PlotsListChanged.Invoke(this, EventArgs.Empty);
                // Zooms every plot, the new one included, to the range of the first shown plot's
                // time axis so it lines up with the rest.
                UpdateTimeAxis();
                return;
            }

            var m = DisplayedSets.First(p => p.set == set).model;
            RemoveFromDisplay(set, m);

            // When the last plot is removed, PlotsListEmpty is raised instead of PlotsListChanged.
            if(SinusPlots.Count == 0 && SquarePlots.Count == 0)
            {
                PlotsListEmpty.Invoke(this, EventArgs.Empty);
                return;
            }

            PlotsListChanged.Invoke(this, EventArgs.Empty);
        }

        private void UpdateTimeAxis()
        {
            // On an empty list FirstOrDefault yields a tuple with a null model, so ?. gives null
            // and nothing is zoomed.
            var axis = DisplayedSets.FirstOrDefault().model?
            .GetAxisOrDefault("TimeAxis", default) as DateTimeAxis;

            if (axis != null)
            {
                UpdateTimeAxis(axis);
            }
        }

        /// <summary>
        /// Set while UpdateTimeAxis zooms the plots, so the axis events raised by those zooms do
        /// not re-enter it through TimeAxisChanged.
        /// </summary>
        private bool isWorking = false;
        private void UpdateTimeAxis(DateTimeAxis source)
        {
            isWorking = true;
            // The range is read before the loops because the source axis is in one of the
            // collections and gets zoomed too.
            var min = source.ActualMinimum;
            var max = source.ActualMaximum;

            foreach (var item in SinusPlots)
            {
                // Plots without an axis keyed "TimeAxis" are still redrawn but not zoomed.
                item.GetAxisOrDefault("TimeAxis", default)?.Zoom(min, max);
                item.InvalidatePlot(false);
            }

            foreach (var item in SquarePlots)
            {
                item.GetAxisOrDefault("TimeAxis", default)?.Zoom(min, max);
                item.InvalidatePlot(false);
            }
            
            isWorking = false;
        }

        /// <summary>
        /// Axis handler passed to PlotModelFactory.Get; after syncing all plots it raises
        /// PlotsUpdated with the changed axis as sender.
        /// </summary>
        private void TimeAxisChanged(object sender, AxisChangedEventArgs e)
        {
            if (!isWorking)
            {
                var sourceAxis = sender as DateTimeAxis;
                UpdateTimeAxis(sourceAxis);
                PlotsUpdated.Invoke(sourceAxis, EventArgs.Empty);
            }
        }

        /// <summary>
        /// One entry per shown set, looked up by set and removed with RemoveAll.
        /// </summary>
        private List<(DataSet set, PlotModel model)> DisplayedSets;
        /// <summary>
        /// Serializes DisplayData calls queued by DisplayDataCommand.
        /// </summary>
        private readonly object _displayLock = new object();

        /// <summary>
        /// Returns true when the model went into one of the plot collections. Example: with 8
        /// analog plots shown, a ninth analog set matches neither branch, is taken out of
        /// DisplayedSets and returns false; a type other than ANALOG or BINARY also returns false.
        /// </summary>
        private bool AddToDisplay(DataSet set, PlotModel model)
        {
            // The pair is recorded before the limit check and dropped again when no plot is shown.
            DisplayedSets.Add((set, model));
            if (set.Parent.Type == DATA_TYPE.ANALOG
                && SinusPlots.Count < MAX_ANALOG_PLOTS)
            {
                SinusPlots.Add(model);
                PlotDisplayChanged.Invoke(this, new PlotChangeEventsArgs(CHANGE_TYPE.ADD, model, PLOT_TYPE.ANALOG));
                return true;
            }
            if (set.Parent.Type == DATA_TYPE.BINARY
                && SquarePlots.Count < MAX_DIGITAL_PLOTS)
            {
                SquarePlots.Add(model);
                PlotDisplayChanged.Invoke(this, new PlotChangeEventsArgs(CHANGE_TYPE.ADD, model, PLOT_TYPE.DIGITAL));
                return true;
            }

            DisplayedSets.Remove((set, model));
            return false;
        }

        private void RemoveFromDisplay(DataSet set, PlotModel model)
        {
            // Only sets that were shown are handled; the model is removed from both collections
            // since it sits in one and Remove on the other just returns false.
            if (DisplayedSets.RemoveAll(p => p.set == set) > 0)
            {
                set.IsDisplayed = false;
                SinusPlots.Remove(model);
                SquarePlots.Remove(model);
                // REMOVE args carry no plot type, unlike the ADD args.
                PlotDisplayChanged.Invoke(this, new PlotChangeEventsArgs(CHANGE_TYPE.REMOVE, model));
            }
        }

        private async Task SaveDataToFile()
        {
            // Nothing happens without a selected recording or when the dialog is cancelled; the
            // default file name carries the recording's start time as year_month_day_hour_minute.
            if (SelectedRecording != null)
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
                {
                    FileName = $"Rejestracja_{SelectedRecording.StartTime:yyyy_MM_dd_HH_mm}",
                    DefaultExt = ".CFG",
                    Filter = "Pliki konfiguracji (*.CFG) | *.CFG",
                    AddExtension = true,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                };

                if (dialog.ShowDialog() == true)
                {
                    // The same text is reported on both outcomes; only the status tells success
                    // from failure.
                    if (await _currentDataCenter.FileStrategy.SaveToFile(
                        SelectedRecording,
                        dialog.FileName,
                        ReportProgress))
                    {
                        Reporter.Status(APPLICATION_STATUS.NORMAL, "Zakończono zapisywanie pliku");
                    }
                    else
                    {
                        Reporter.Status(APPLICATION_STATUS.ERROR, "Zakończono zapisywanie pliku");
                    }
                }
            }
        }

        /// <summary>
        /// Progress callback handed to the file strategy; value is shown as a percentage with BUSY
        /// status.
        /// </summary>
        private void ReportProgress(int value)
        {
            Reporter.Status(APPLICATION_STATUS.BUSY, $"Wykonano {value} %");
        }

        private async Task LoadDataFromSDCardAsync()
        {
            if (CurrentlySelectedDrive != null)
            {
                var data = await _currentDataCenter.SDCardStrategy.LoadAsync(CurrentlySelectedDrive.Name);
                // Applied through the dispatcher because LoadNewDataToPlots changes collections
                // bound to the view.
                Application.Current.Dispatcher.Invoke(() => LoadNewDataToPlots(data));
            }
        }

        private async Task LoadDataFromFile()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
            {
                DefaultExt = ".CFG",
                Filter = "Pliki konfiguracji (*.CFG) | *.CFG",
                AddExtension = true
            };
            if (dialog.ShowDialog() == true)
            {
                var recording = await _currentDataCenter.FileStrategy.LoadFromFile(dialog.FileName, ReportProgress);
                // A null result means the load failed; the current recordings and plots are left
                // as they were.
                if (recording == null)
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, "Nie udało się wczytać danych");
                    return; 
                }
                // The list is replaced with just the loaded recording; assigning SelectedRecording
                // then clears all plots.
                Recordings = new List<Recording>(1) { recording };
                System.Threading.Thread.Sleep(25);
                SelectedRecording = Recordings[0];
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Plik został wczytany poprawnie");
            }
        }

        private async Task GenerateDataAsync()
        {
            var generatedData = await _currentDataCenter.GenerationStrategy.GenerateData();
            Application.Current.Dispatcher.Invoke(() => LoadNewDataToPlots(generatedData));
        }

        private void LoadNewDataToPlots(IEnumerable<Recording> data)
        {
            // Plots go before the recordings are replaced; SelectedRecording becomes the first
            // recording, or null for empty data, and its setter clears again.
            ClearDisplay();
            Recordings = new List<Recording>(data);
            SelectedRecording = Recordings.FirstOrDefault();
        }

        private void ClearDisplay()
        {
            // PlotsListEmpty is raised on every call, even when nothing was shown.
            SquarePlots.Clear();
            SinusPlots.Clear();
            // The sets shown are no longer, so the tree shows them unticked when it comes back.
            DisplayedSets.ForEach(p => p.set.IsDisplayed = false);
            DisplayedSets.Clear();
            PlotsListEmpty.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set once in the constructor and used by every load, save and generate command.
        /// </summary>
        private IDataCenter _currentDataCenter;
    }
}
