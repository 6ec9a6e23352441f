/*
 * Backs a module picker for one configuration object, listing the modules
 * ConfigurationObjectDatabase reports as available for confObj. Confirm ignores null and asks the
 * database for a module of the picked entry's runtime type. It passes that module, not the listed
 * entry itself, to the callback after OnClose has closed the view.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System.Collections.Generic;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.ViewModels.Concrete
{
	public class AddModuleViewModel : ViewModelBase, IHandlesOnClose
	{
		private Action<ConfigurationObject> _callback;


		public ReadOnlyCollection<ConfigurationObject> Modules { get; set; }
		public ParameterizedRelayCommand<ConfigurationObject> ConfirmCommand { get; set; }

		public Action OnClose { get; set; }

		public AddModuleViewModel(ConfigurationObject confObj, Action<ConfigurationObject> callback)
		{
			_callback = callback;

			ConfirmCommand = new ParameterizedRelayCommand<ConfigurationObject>(Confirm);

			this.Modules = ConfigurationObjectDatabase.
				GetAvailableModules(confObj)
				.ToList()
				.AsReadOnly();
		}

		private void Confirm(ConfigurationObject module)
		{
			if (module == null)
			{
				return;
			}

			var newModule = ConfigurationObjectDatabase.GetModule(module.GetType());

			OnClose?.Invoke();
			_callback.Invoke(newModule);
		}
	}
}
