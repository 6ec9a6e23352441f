/*
 * Presents an ARNT_MLG device configuration to the UI and runs its device exchanges. The
 * constructor creates the calendar view model, attaches buffer, logic-point and event observers as
 * components, and binds the commands. The hook-number write and both calendar transfers pause the
 * observers with ToggleBlockObservers for the length of the exchange and resume them in a finally
 * block. When a NAD child is added, its buffer strategy is replaced with one limited to four track
 * indexes. DisableAll passes down to every child that manages buffers.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.Data;
using CalendarReadStrategies = IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarReadStrategies;
using CalendarTasks = IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Devices;
using IxvoNix.ViewModels.Cases;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.ARNT;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using IxvoNix.ViewModels.Constants;
using IxvoNix.ViewModels.Constants.IndexMaps;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.Core;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    [Factory(UniqueConstantToken = MLG_TO_STRING)]
    public partial class ARNTViewModel : LogicPointsMLGViewModel, IManagesBuffers, IManager, IManagesLogicPoints, IManagesEvents, IProvidesIECPoints
    {
        /// <summary>
        /// Typed view of the represented object, used by the regulation-time commands. The as-cast
        /// leaves it null when that object is not an ARNT_MLG.
        /// </summary>
        private ARNT_MLG _concreteConfObj;

        private ARNTCalendarViewModel calendar;
        public ARNTCalendarViewModel Calendar
        {
            get => calendar;

            set => SetProperty(ref calendar, value);
        }

        private int hookNumber;
        public int HookNumber { get => hookNumber; set => SetProperty(ref hookNumber, value); }

        private ushort voltageSn1;
        public ushort VoltageSn1 { get => voltageSn1; set => SetProperty(ref voltageSn1, value); }

        private ushort voltageSn2;
        public ushort VoltageSn2 { get => voltageSn2; set => SetProperty(ref voltageSn2, value); }

        private ushort currentSn1;
        public ushort CurrentSn1 { get => currentSn1; set => SetProperty(ref currentSn1, value); }

        private ushort currentSn2;
        public ushort CurrentSn2 { get => currentSn2; set => SetProperty(ref currentSn2, value); }

        public RelayCommand ChangeRegulationTimeLeftCommand { get; set; }
        public RelayCommand ChangeRegulationTimeRightCommand { get; set; }

        public ParameterizedAsyncRelayCommand<int> WriteChangeHookNumberCommand { get; set; }

        public RelayCommand ExportToExcelCommand { get; }

        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public LogicPointsController LogicPointsController { get; }
        public ILogicPointsObserver LogicPointsObserver { get; }

        public ARNTViewModel([MLGKey] IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
            _concreteConfObj = representedObj as ARNT_MLG;

            Calendar = new ARNTCalendarViewModel(this);

            BuffersObserver = new BufferObserver(this, 2);
            BuffersObserver.Strategy = new ARNTBufferHandlerStrategy();
            AddComponent(BuffersObserver);

            LogicPointsController = new LogicPointsController(this, 0x100);
            LogicPointsObserver = new LogicPointsObserver(this);
            AddComponent(LogicPointsObserver);

            // The interpreter is set in the object initializer, so the controller already has it
            // when EventsObserver is created on the next line.
            EventsController = new TALMERENEventsController(this) { Interpreter = new Events.Interpreters.ARNTEventsInterpreter(this) };
            EventsObserver = new Events.TALMERENEventsObserver(this);
            AddComponent(EventsObserver);

            CaseViewModel = new AutomationCaseViewModel(this);

            ExportToExcelCommand = new RelayCommand(() => ExportToIECExcel());
            ChangeRegulationTimeRightCommand = new RelayCommand(ChangeRegulationTimeRight);
            ChangeRegulationTimeLeftCommand = new RelayCommand(ChangeRegulationTimeLeft);
            // The async command passes its int parameter to WriteChangeHookNumber, which
            // range-checks the value before anything is sent.
            WriteChangeHookNumberCommand = new ParameterizedAsyncRelayCommand<int>(WriteChangeHookNumber);
        }

        /// <summary>
        /// Byte of the first buffer page that holds the tap (hook) number, as ARNTBufferHandlerStrategy
        /// reads it; the change order carries the new number at the same byte.
        /// </summary>
        private const int HOOK_NUMBER_POSITION = 5;

        /// <summary>
        /// Tells the device the current tap number with a BUFFERS order on page 0. Observers are
        /// paused for the exchange; on confirmation HookNumber shows the new value at once.
        /// </summary>
        private async Task WriteChangeHookNumber(int hookNumber)
        {
            // Rejects values that do not fit in one byte before any connection check. For example,
            // 300 or -1 reports OrderWriteFailed and nothing is sent, while 0 through 255 pass.
            if (hookNumber < byte.MinValue || hookNumber > byte.MaxValue)
            {
                Reporter.StatusError(UserMessages.OrderWriteFailed);
                return;
            }

            // Returns without a status message when writing is not possible, unlike the calendar
            // methods below, which report an error.
            if (!await ConfObj.CanWrite())
            {
                return;
            }

            try
            {
                ToggleBlockObservers(true);

                // Only byte HOOK_NUMBER_POSITION is set; the other 21 bytes of the 22-byte payload
                // stay zero.
                var data = new byte[22];
                data[HOOK_NUMBER_POSITION] = (byte)hookNumber;
                var order = ConfObj.Connection.CreateFrame(data, ORDER_TYPE.BUFFERS, 0, 0);

                if (await ConfObj.Connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame))
                {
                    // HookNumber changes only after a confirmed exchange; an unconfirmed write
                    // leaves the displayed value as it was.
                    HookNumber = hookNumber;
                    Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.OrderWriteSuccessfull);
                }
                else
                {
                    Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.OrderWriteFailed);
                }
            }
            finally
            {
                // This runs in finally, so observers resume even when frame creation or the
                // exchange throws.
                ToggleBlockObservers(false);
            }
        }

        /// <summary>
        /// Cycles RegulationTimeRight through 0 to 4. A value of 3 becomes 4, while 4, or anything
        /// above 3, wraps to 0.
        /// </summary>
        private void ChangeRegulationTimeRight() => _concreteConfObj.RegulationTimeRight = _concreteConfObj.RegulationTimeRight > 3 ? (byte)0 : (byte)(_concreteConfObj.RegulationTimeRight + 1);
        /// <summary>
        /// Same 0 to 4 cycle for RegulationTimeLeft.
        /// </summary>
        private void ChangeRegulationTimeLeft() => _concreteConfObj.RegulationTimeLeft = _concreteConfObj.RegulationTimeLeft > 3 ? (byte)0 : (byte)(_concreteConfObj.RegulationTimeLeft + 1);

        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            base.OnChildAdded(child);

            if (child is NADViewModel nad)
            {
                // Clears BufferActive to null on tracks 2 to 5, so a NAD child here needs at least
                // six tracks.
                for (int i = 2; i <= 5; i++)
                {
                    nad.Tracks[i].BufferActive = null;
                }
                // The replacement strategy gets the remaining indexes 0, 1, 6 and 7, which are the
                // ones the loop above leaves untouched.
                nad.GetComponent<IBuffersObserver>().Strategy = new NADBufferHandlerStrategy(new int[] { 0, 1, 6, 7 });
            }
        }

        /// <summary>
        /// Sends the calendar configuration through WriteCalendarTask with observers paused. If
        /// CanWrite fails, only a status error is reported. An exception from the task reaches the
        /// caller after the observers resume.
        /// </summary>
        public async Task WriteCalendarConfiguration()
        {
            if (await ConfObj.CanWrite())
            {
                try
                {
                    ToggleBlockObservers(true);
                    var cts = new CancellationTokenSource();
                    await CalendarTasks.WriteCalendarTask.Run(ConfObj, cts.Token);
                }
                finally
                {
                    ToggleBlockObservers(false);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }

        }

        /// <summary>
        /// The read counterpart of WriteCalendarConfiguration: it is gated by CanFetch and runs
        /// FetchCalendarTask with observers paused.
        /// </summary>
        public async Task FetchCalendarConfiguration()
        {
            if (await ConfObj.CanFetch())
            {
                try
                {
                    ToggleBlockObservers(true);
                    var cts = new CancellationTokenSource();
                    await CalendarTasks.FetchCalendarTask.Run(ConfObj, cts.Token);
                }
                finally
                {
                    ToggleBlockObservers(false);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }
        /// <summary>
        /// Rebuilds the calendar from data already held in Basis, without a device exchange. The
        /// entries from CALENDAR_START_PAGE through PAGE_WITH_INDEXES, inclusive, go to the
        /// calendar strategy. For example, with a start of 3 and an end of 7, Skip(3).Take(5)
        /// passes entries 3 to 7, and a shorter Basis yields fewer. Nothing happens when ConfObj is
        /// not an ARNT_MLG.
        /// </summary>
        public void RetranslateCalendar()
        {
            if (this.ConfObj is ARNT_MLG arnt)
            {
                var start = CalendarReadStrategies.CalendarDataStrategy.CALENDAR_START_PAGE;
                var end = CalendarReadStrategies.CalendarDataStrategy.PAGE_WITH_INDEXES;
                var modulesData = new List<byte[]>(arnt.Basis.Skip(start).Take(end - start + 1));
                arnt.CalendarStrategy.Translate(modulesData);
            }
        }

        /// <summary>
        /// Only forwards to child modules that manage buffers; this view model resets none of its
        /// own properties.
        /// </summary>
        public void DisableAll()
        {
            foreach(var mod in this.Children.OfType<IManagesBuffers>())
            {
                mod.DisableAll();
            }
        }
    }
}
