/*
 * Named category of settings keyed by string. Adding a duplicate key is ignored and the first
 * entry kept. Lookup returns null for a missing key. Setting a value succeeds only when the key
 * exists and the value's runtime type equals the setting's Type exactly; otherwise the call does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace IxvoNix.Core
{
    public class SettingsGroup
    {
        public string CategoryName { get; set; }
        public Dictionary<string, Setting> SettingDictionary { get; set; }

        public SettingsGroup(string _categoryName)
        {
            this.CategoryName = _categoryName;
            this.SettingDictionary = new Dictionary<string, Setting>(); 
        }

        public void AddToGroup(string key, Setting setting)
        {
            if (this.SettingDictionary.ContainsKey(key))
            {
                return; 
            }
            this.SettingDictionary.Add(key, setting);
        }

        public Setting GetSetting(string key)
        {
            if(!this.SettingDictionary.TryGetValue(key, out Setting setting))
            {
                return null; 
            }
            return setting;
        }

        public void SetSetting(string key, object value)
        {
            Setting setting = GetSetting(key);
            // The match is exact, so a boxed int is refused for an Int16 setting. A null value
            // throws NullReferenceException when the key exists.
            if(setting != null && value.GetType() == setting.Type)
            {
                setting.Value = value;
            }
        }
    }
}
