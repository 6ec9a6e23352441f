/*
 * Loads the logic points an MLG device type offers from the database as two lists, inputs and
 * outputs, and exports a device's IEC points to an Excel file. Both lists are read once in the
 * constructor and exposed as observable collections. LogicPointsSearchViewModel takes its
 * candidate inputs from them.
 */
using System.Collections.ObjectModel;
using System.Linq;


using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Excel;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
	/// <summary>
	/// Describes an object of a TALMEREN device
	/// </summary>
	public class LogicPointsMLGViewModel : MLGViewModel
	{
		private ObservableCollection<LogicPointDefinition> logicPointDefinitionsOutputs;
		public ObservableCollection<LogicPointDefinition> LogicPointDefinitionsOutputs
		{
			get
			{
				return logicPointDefinitionsOutputs;
			}
			set
			{
				SetProperty(ref logicPointDefinitionsOutputs, value);
			}
		}

		private ObservableCollection<LogicPointDefinition> logicPointDefinitionsInputs;
		public ObservableCollection<LogicPointDefinition> LogicPointDefinitionsInputs
		{
			get
			{
				return logicPointDefinitionsInputs;
			}
			set
			{
				SetProperty(ref logicPointDefinitionsInputs, value);
			}
		}


		public LogicPointsMLGViewModel(ConfigurationObject representedObj) : base(representedObj)
		{
			// The lookup key is the class name of the configuration object, so every object of the
			// same type gets the same definitions.
			var inputs = IxvoNixDatabaseConnection.ReadLogicPoints(representedObj.GetType().Name, LOGIC_POINT_TYPE.INPUT).ToList();
			var outputs = IxvoNixDatabaseConnection.ReadLogicPoints(representedObj.GetType().Name, LOGIC_POINT_TYPE.OUTPUT).ToList();
			LogicPointDefinitionsInputs = new ObservableCollection<LogicPointDefinition>(inputs);
			LogicPointDefinitionsOutputs = new ObservableCollection<LogicPointDefinition>(outputs);
		}

		protected override void ExportIECPointsToExcelOnFilepath(string filePath, MLGBase device)
		{
			IECPointsExporter exporter = new IECPointsExporter(filePath);
			// The steps write in a fixed order: device name and header, serial number,
			// communication ports, then tracks. The finally block disposes the exporter even if
			// opening or any write throws.
			try
			{
				exporter.Open();
				exporter.WriteDeviceName(device.Name, device.Header);
				exporter.WriteGeneralInfo(device.SerialNumber);
				exporter.WriteCommunicationPortsInfo(device.CommPorts.ToArray());
				exporter.ExportTracks(device);
			}
			finally
			{
				exporter.Dispose();
			}
		}
	}

}
