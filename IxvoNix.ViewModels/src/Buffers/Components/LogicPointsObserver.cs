/*
 * Polls one module for logic-point states and pushes them into that module's logic-point bindings.
 * ObserveAsync sends Asks request frames (two by default), numbered from 0, and collects one
 * payload per reply. HandleData flattens the payloads, expands the first 32 bytes into bits and
 * gives bit i to binding i. Missing or short batches count as consecutive faults, and too many of
 * them put the device into ERROR. The binding list is copied once from the parent's controller at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.LogicPoints.Interfaces;
using IxvoNix.ViewModels.Misc;

namespace IxvoNix.ViewModels.Buffers.Components
{
	/// <summary>
	/// Represents buffer observer dedicated to states
	/// reading specifically from one module - state monitor
	/// </summary>
	public class LogicPointsObserver : IComponent, ILogicPointsObserver
	{
		private const int MAX_BUFFER_FAULTS = 6;
		
		protected bool _active;
		protected bool _isFaulted;
		protected bool _isObserving;
		protected bool _isBlocked;
		protected int _faults;

		private IReadOnlyList<LogicPointBinding> _bindings;

		/// <summary>
		/// Starts false, because _active is false until ToggleActive(true) is called.
		/// </summary>
		public bool IsActive => _active && !_isFaulted && !_isBlocked;

		public bool IsFaulted => _isFaulted;

		public bool IsObserving => _isObserving;

		public bool IsBlocked => _isBlocked;

		public ConfigurationObject ConfObj => Parent.ConfObj;
		public bool AskVirtual { get; set; }
		public int Asks { get; set; }

		public ModuleBaseViewModel Parent { get; set; }
		public ViewModelBase ViewModel { get; set; }

		/// <summary>
		/// VerifyParent runs first and throws NotSupportedException unless the parent implements
		/// IManagesLogicPoints, so a constructed observer always has a binding list.
		/// </summary>
		public LogicPointsObserver(ModuleBaseViewModel parent)
		{
			VerifyParent(parent);
			Parent = parent;

			Asks = 2;
		}

		public virtual void HandleData(List<byte[]> bufferData)
		{
			// Fewer arrays than Asks, such as one reply when two were asked for, counts as a fault
			// and leaves the bindings unchanged.
			if(bufferData == null || bufferData.Count < Asks)
			{
				HandleFault();
				return;
			}

			_faults = 0;

			var flattedBuffer = bufferData.SelectMany(x => x);
			IList<bool> parsedStates = ParseStates(flattedBuffer);

			InterpretStates(parsedStates);
		}

		public async Task<List<byte[]>> ObserveAsync(CancellationToken ct)
		{
			_isObserving = true;
			var buffer = new List<byte[]>(Asks);

			// A device that can't be read ends the poll with null, and HandleData treats null as a
			// fault.
			if (!await ConfObj.CanRead())
			{
				_isObserving = false;
				return null;
			}

			// A cancelled poll ends here too, so IsObserving never outlasts the poll.
			try
			{
				for (byte i = 0; i < Asks; i++)
				{
					ct.ThrowIfCancellationRequested();

					var recivedData = await
						ConfObj.Connection.ExchangeReadAsync(ConstructAsk(i), REQUEST_TYPE.READ, ct, 3);

					if (recivedData == null)
					{
						// One missing reply discards all replies gathered so far in this poll.
						return null;
					}

					buffer.Add(TALMERENUtils.GetActualData(recivedData, 7, 21));
				}
			}
			finally
			{
				_isObserving = false;
			}

			return buffer;
		}

		public void ToggleActive(bool isActive)
		{
			_active = isActive;

			if (!isActive)
			{
				foreach (var binding in _bindings)
				{
					binding.State = null;
				}
			}
		}

		public void ToggleBlock(bool isBlocked)
		{
			_isBlocked = isBlocked;
		}

		public void Restart()
		{
            _isFaulted = false;
		}

		/// <summary>
		/// The seventh consecutive fault calls ChangeState(ERROR), and so does each one after it.
		/// Only a full batch in HandleData resets the count.
		/// </summary>
		protected void HandleFault()
		{
			_faults++;
			if (_faults > MAX_BUFFER_FAULTS)
			{
				ConfObj.ChangeState(DEVICE_STATE.ERROR);
			}
		}
		
		/// <summary>
		/// Needs at least as many states as there are bindings. Bindings without a RepresentedPoint
		/// turn false into null, so only a set bit shows; bindings with a point take the bit as it
		/// is.
		/// </summary>
		protected void InterpretStates(IList<bool> receivedStates)
		{
			for (var i = 0; i < _bindings.Count; i++)
			{
				if (_bindings[i].RepresentedPoint == null)
				{
					_bindings[i].State = receivedStates[i] ? true : (bool?)null;
				}
				else
				{
					_bindings[i].State = receivedStates[i];
				}
			}
		}

		protected IList<bool> ParseStates(IEnumerable<byte> receivedBytes)
		{
			var states = new List<bool>();

			// Later bytes are ignored, whatever the value of Asks.
			foreach (var nextByte in receivedBytes.Take(32))
			{
				states.AddRange(BitUtils.GetBits(nextByte));
			}

			return states;
		}

		private void VerifyParent(ModuleBaseViewModel newParent)
		{
			if (newParent is ViewModels.Interfaces.IManagesLogicPoints list)
			{
				Parent = newParent;
				_bindings = list.LogicPointsController.Bindings.ToList();
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		private byte[] ConstructAsk(byte askNum)
		{
			return ConfObj.Connection.CreateFrame(null, QUESTION_TYPE.LOGIC_POINTS, askNum);
		}
	}
}
