/*
 * Chooses the DataTemplate for one settings row. Each item is a KeyValuePair of a setting name and
 * its Setting, and the template follows the Setting's Type, with the Port and BitRate keys getting
 * their own templates. Templates are found by resource key from the container, and a null item or
 * an unmatched type yields null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using IxvoNix.Core;

namespace IxvoNix.WPF.Views
{
	public class SettingsDataTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement element = (container as FrameworkElement);

			if (item != null)
			{
				// The cast throws if the item is not a KeyValuePair<string, Setting>.
				KeyValuePair<string, Setting> settingKeyValue = (KeyValuePair<string, Setting>)item;
				Setting setting = settingKeyValue.Value;

				if (setting.Type == typeof(string))
				{
					if (settingKeyValue.Key == "Port")
						return element.FindResource("PortSettingTemplate") as DataTemplate;
					return element.FindResource("stringSettingTemplate") as DataTemplate;
				}

				if (setting.Type == typeof(int))
				{
					if (settingKeyValue.Key == "BitRate")
						return element.FindResource("BitrateSettingTemplate") as DataTemplate;
					return element.FindResource("intSettingTemplate") as DataTemplate;
				}

				// Order matters: string also implements IEnumerable, so it has to be matched above
				// the list test.
				if (setting.Type == typeof(Int16))
					return element.FindResource("shortSettingTemplate") as DataTemplate;
				if (typeof(System.Collections.IEnumerable).IsAssignableFrom(setting.Type))
					return element.FindResource("ListSettingTemplate") as DataTemplate;
				// Only types deriving directly from Enum match, so a DayOfWeek setting gets
				// EnumSettingTemplate.
				if (setting.Type.BaseType == typeof(Enum))
					return element.FindResource("EnumSettingTemplate") as DataTemplate;
				if (setting.Type == typeof(IPAddress))
					return element.FindResource("IPAddressSettingTemplate") as DataTemplate;
			}
			return null;
		}
	}
}
