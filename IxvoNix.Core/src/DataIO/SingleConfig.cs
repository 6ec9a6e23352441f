/*
 * Holds a saved snapshot of one module's configuration together with its identifying metadata; Get
 * captures the snapshot from a ConfigurationObject and Insert loads its pages back.
 */
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.DataIO
{
    public class SingleConfig
    {
        public string ModuleName { get; set; }
        public Type ModuleType { get; set; }
        public string SaveDate { get; set; }
        public DateTime ProgramVersion { get; set; }
        public Type ParentType { get; set; }
        public List<byte[]> ConfigurationData { get; set; }

        public static void Insert(SingleConfig config, ConfigurationObject confObj)
        {
            confObj.Translate(config.ConfigurationData);
            // In the CONNECTED state WriterUtils treats every page as changed, so the next write
            // after loading sends all of them.
            confObj.ChangeState(DEVICE_STATE.CONNECTED);
        }

        public static SingleConfig Get(ConfigurationObject confObj)
        {
            SingleConfig config = new SingleConfig()
            {
                ModuleName = confObj.Name,
                ModuleType = confObj.Type,
                SaveDate = DateTime.Now.ToString(),
                ParentType = confObj.Parent?.Type,
                ProgramVersion = confObj.ProgramVersion,
                ConfigurationData = confObj.Translate()
            };
            return config;
        }
    }
}
