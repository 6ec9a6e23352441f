/*
 * Backs a device picker. The constructor lists every device from ConfigurationObjectDatabase
 * except UnknownDevice entries. Confirm asks the database for a device of the chosen entry's
 * runtime type, closes the view through OnClose, then passes that device to the callback given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IxvoNix.ViewModels.Base;
using IxvoNix.Core;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.ViewModels.Concrete
{
	public class AddDeviceViewModel : ViewModelBase, IHandlesOnClose
	{
		private readonly Action<MLGBase> _callback;

		public ReadOnlyCollection<IReadOnlyConfigurationObject> Devices { get; set; }
		public ParameterizedRelayCommand<MLGBase> ConfirmCommand { get; set; }

		public Action OnClose { get; set; }

		public AddDeviceViewModel(Action<MLGBase> callback)
		{
			_callback = callback;
			ConfirmCommand = new ParameterizedRelayCommand<MLGBase>(Confirm);

			Devices = ConfigurationObjectDatabase.GetAllDevices()
				.Where(x => !(x is UnknownDevice))
				.ToList()
				.AsReadOnly();
		}

		private void Confirm(MLGBase chosenMlgDevice)
		{
			// A null parameter does nothing: the view stays open and the callback is not called.
			if (chosenMlgDevice == null)
			{
				return;
			}

			var device = ConfigurationObjectDatabase.GetDevice(chosenMlgDevice.GetType());

			OnClose?.Invoke();
			_callback.Invoke(device);
		}
	}
}
