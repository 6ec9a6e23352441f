/*
 * Polls a Modbus device sector by sector and hands the collected bytes to a pluggable Strategy.
 * ObserveAsync reads each MemorySector through the device's Modbus fetcher and flattens each
 * sector's result into one array, in sector order. HandleData passes non-empty batches on and
 * counts empty or null batches as consecutive faults. Past the fault limit, the device goes to
 * ERROR and reading stops until Restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Buffers.Components
{
	/// <summary>
	/// Represents programmable device component that can observe states from buffers (long term execution)
	/// </summary>
	public class ModbusBufferObserver : IComponent, IBuffersObserver
	{
		private const int MAX_BUFFER_FAULTS = 6;
		private bool _active = true;
		private bool _isFaulted;
		private bool _isObserving;
		private bool _isBlocked;
		private int _faults;

		private readonly MemorySector[] _sectors;
		private readonly ModbusDeviceConfigurationFetcher _strategy;

		public bool IsActive => _active && !_isFaulted && !_isBlocked;

		public bool IsFaulted => _isFaulted;

		public bool IsObserving => _isObserving;

		public bool IsBlocked => _isBlocked;

		public ConfigurationObject ConfObj => Parent.ConfObj;

		public bool AskVirtual { get; set; }

		public int Asks { get; set; }

		public ViewModels.Buffers.Interfaces.IBufferDataHandlerStrategy Strategy { get; set; }

		public ViewModels.Base.ModuleBaseViewModel Parent { get; set; }

		public ViewModels.Base.ViewModelBase ViewModel { get; set; }

		/// <summary>
		/// Throws ArgumentException unless the object is a Modbus device whose FetcherStrategy is a
		/// ModbusDeviceConfigurationFetcher.
		/// </summary>
		public ModbusBufferObserver(ModuleBaseViewModel parent, MemorySector[] sectors)
		{
			if(!parent.ConfObj.IsModbusDevice)
			{
				throw new ArgumentException("Can't use modbus observer in non modbus object");
			}

			if(!(parent.ConfObj.FetcherStrategy is ModbusDeviceConfigurationFetcher modbusFetcher))
			{
				throw new ArgumentException();
			}

			_sectors = sectors;
			_strategy = modbusFetcher;

			Parent = parent;
		}

		/// <summary>
		/// Has no sectors and no fetcher, so ObserveAsync reads nothing and returns an empty list.
		/// </summary>
		public ModbusBufferObserver(ModuleBaseViewModel parent)
		{
			_sectors = Array.Empty<MemorySector>();
			_active = true;
			Parent = parent;
		}

		public void HandleData(List<byte[]> data)
		{
			// The seventh consecutive empty or null batch sets ERROR and IsFaulted; after that,
			// IsActive stays false until Restart.
			if(data == null || data.Count <= 0)
			{
				_faults++;

				if(_faults > MAX_BUFFER_FAULTS)
				{
					ConfObj.ChangeState(DEVICE_STATE.ERROR);
					_isFaulted = true;
				}
			}
			else
			{
				// With no Strategy the data is dropped, but the fault count still resets.
				Strategy?.HandleData(data, Parent);
				_faults = 0;
			}
		}

		public async Task<List<byte[]>> ObserveAsync(CancellationToken ct)
		{
			_isObserving = true;
			var resultBuffer = new List<byte[]>();

			// An unreadable or inactive device yields an empty list and a failed sector yields
			// null; HandleData counts both as faults.
			if (!await ConfObj.CanRead())
			{
				_isObserving = false;
				return resultBuffer;
			}

			if (IsActive && !IsFaulted)
			{
				foreach (var sector in _sectors)
				{
					ct.ThrowIfCancellationRequested();
					var data = await _strategy.FetchSectorDataAsync(ConfObj.Connection, sector, ct);

					if(data != null)
					{
						var flatten = data.SelectMany(x => x).ToArray();

						// A sector that returns arrays but no bytes is treated like a failed read.
						if(flatten.Length == 0)
						{
							_isObserving = false;
							return null;
						}

						resultBuffer.Add(flatten);
					}
					else
					{
						_isObserving = false;
						return null;
					}
				}
			}
			
			_isObserving = false;
			return resultBuffer;
		}

		public void ToggleActive(bool isActive)
		{
			_active = isActive;
		}

		public void ToggleBlock(bool isBlocked)
		{
			_isBlocked = isBlocked;
		}

		public void Restart()
		{
            _isFaulted = false;
            _faults = 0;
		}
	}
}
