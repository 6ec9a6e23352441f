/*
 * Describes a whole Modbus device for saving: the device's own entry, one entry per module and
 * free-form string pairs. Code builds instances through Create, which starts with no children and
 * no extras. Json.NET uses the private constructor when reading a file back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO.FileHandlers.Models
{
	public class ModbusConfigurationInfo
	{
		/// <summary>
		/// The reader shifts the file text with CaesarCipher by the negative of this value before
		/// deserializing, so writer and reader must use the same constant.
		/// </summary>
		public const int ConfigurationHashKey = 786;
		public ModbusConfigurationInfoObject Device { get; set; }

		public IList<ModbusConfigurationInfoObject> Children { get; set; }

		public IDictionary<String, String> Miscellaneous { get; set; }

		[JsonConstructor]
		private ModbusConfigurationInfo()
		{ }

		public static ModbusConfigurationInfo Create(ConfigurationObject confObj)
		{
			// Both checks throw ArgumentException, including the null case, before any entry is
			// built.
			if (confObj == null) throw new ArgumentException("Cannot create configuration info from null object.");
			if (confObj.IsModbusDevice == false) throw new ArgumentException("Cannot create modbus configuration info from object that is not a modbus device.");
			return new ModbusConfigurationInfo()
			{
				Device = ModbusConfigurationInfoObject.Create(confObj),
				Children = new List<ModbusConfigurationInfoObject>(),
				Miscellaneous = new Dictionary<String, String>()
			};
		}
	}
}
