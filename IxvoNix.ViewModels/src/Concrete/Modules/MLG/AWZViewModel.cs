/*
 * Sets up the view model for an AWZ module. The constructor builds its segment display, then a
 * buffers observer with the AWZ buffer strategy and an events controller with the AWZ interpreter,
 * plus an events observer. Only the two observers are added as components. DisableAll returns the
 * module to an idle state and passes the same reset down to every child that manages buffers.
 */
using System.Collections.Generic;
using System.Linq;

using IxvoNix.ViewModels.Interfaces;

using IxvoNix.Core;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Concrete.Modules.MLG.AWZ;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.MLG;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
	public class AWZViewModel : MLGViewModel, IManagesBuffers, IManagesEvents
	{
		public IBuffersObserver BuffersObserver { get; }
		public EventsController EventsController { get; }
		public IEventsObserver EventsObserver { get; }

		private List<TrackViewModel> tracks;
		public List<TrackViewModel> Tracks
		{
			get
			{
				return tracks;
			}
			set
			{
				SetProperty(ref tracks, value);
			}
		}

		private SegmentDisplay segmentDisplay;
		public SegmentDisplay SegmentDisplay
		{
			get
			{
				return segmentDisplay;
			}
			set
			{
				SetProperty(ref segmentDisplay, value);
			}
		}

		private int lastMinuteSwitches = 0;
		public int LastMinuteSwitches
		{
			get
			{
				return lastMinuteSwitches;
			}
			set
			{
				SetProperty(ref lastMinuteSwitches, value);
			}
		}

		private int lastHourSwitches = 0;
		public int LastHourSwitches
		{
			get
			{
				return lastHourSwitches;
			}
			set
			{
				SetProperty(ref lastHourSwitches, value);
			}
		}

		private int lastDaySwitches = 0;
		public int LastDaySwitches
		{
			get
			{
				return lastDaySwitches;
			}
			set
			{
				SetProperty(ref lastDaySwitches, value);
			}
		}

		public BuffersController BuffersController { get; }


		/// <summary>
		/// SegmentDisplay casts Parent.ConfObj to AWZ_MLG, so construction throws if the
		/// represented object is not one.
		/// </summary>
		public AWZViewModel(ConfigurationObject representedObj) : base(representedObj)
		{
			SegmentDisplay = new SegmentDisplay(this);
			BuffersObserver = new BufferObserver(this, 1);
			BuffersObserver.Strategy = new AWZBufferHandlerStrategy();
			AddComponent(BuffersObserver);
			EventsController = new TALMERENEventsController(this);
			EventsController.Interpreter = new AWZEventsInterpreter(this);
			EventsObserver = new TALMERENEventsObserver(this);
			AddComponent(EventsObserver);
		}

		/// <summary>
		/// Zeroes the three switch counters and turns off every segment-display flag, which shows
		/// "--" in red. It then calls DisableAll on each child implementing IManagesBuffers, so the
		/// reset reaches the whole subtree.
		/// </summary>
		public void DisableAll()
		{
			LastDaySwitches = 0;
			LastHourSwitches = 0;
			LastMinuteSwitches = 0;
			SegmentDisplay.Disable();
			foreach (IManagesBuffers child in Children.OfType<IManagesBuffers>())
			{
				child.DisableAll();
			}
		}

	}

}
