/*
 * Runs a round-trip test on an SC16 device. Test overwrites the target's live configuration with
 * fixed minimal settings and takes a deep clone of it as the expected result. It then writes the
 * configuration to the device and reads the device back into the same object. Finally it compares
 * that object with the clone using SC16_MLG's own Equals. Write and fetch both run synchronously,
 * so Test blocks until both finish. DeepCompareObject separately walks values by reflection,
 * recursing into collections and into the properties of a fixed list of types.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using System;
using System.Collections;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies
{
    public class SC16TestStrategy : ITestStrategy
    {
        /// <summary>
        /// Set to true by the first call of DeepCompareObject that gets past its first checks, and
        /// never reset. After that, any value whose exact type is ConfigurationObject counts as
        /// equal without being inspected.
        /// </summary>
        bool SC16_MLG;

        // Stwórz minimalną konfigurację
        // Zapisz stworzoną konfigurację do urządzenia
        // Odczytaj z urządzenia ponownie
        // Porównaj
        public bool Test(ModuleBaseViewModel testTarget)
        {
            var moduleBaseViewModel = testTarget as SC16ViewModel;
            // The type check throws ArgumentException for any target that is not an SC16ViewModel,
            // including null.
            if (!(testTarget is SC16ViewModel)) throw new ArgumentException("Test target is not of type SC16");
            Reporter.Log(this, Reporter.TYPE.STATUS, "********************************* SC16 Test Start *************************************");
            var sc16_mlg = moduleBaseViewModel.ConfObj as SC16_MLG;
            var reporter = new FetchStatusReporter(sc16_mlg, true);
            Reporter.Log(this, Reporter.TYPE.STATUS, "Constructing minimum configuration");
            // These assignments change the device's live configuration object in memory, so its
            // current settings are replaced by the fixed values below.
            sc16_mlg.LevelOnePassword = "0000";
            sc16_mlg.LevelTwoPassword = "0000";
            sc16_mlg.SerialNumber = "000000";
            sc16_mlg.CloneAddress = 0;
            sc16_mlg.IsCloneEnabled[0].Prop = false;
            sc16_mlg.IsCloneEnabled[1].Prop = false;

            // CommPorts entries 1, 2 and 3 are cast to SerialCommPort, ComboCommPort and
            // GenericCommPort, so a configuration with a different port layout throws
            // InvalidCastException here.
            var RS485Port = (SerialCommPort)sc16_mlg.CommPorts[1];
            RS485Port.Bitrate = 9600;
            RS485Port.DataBits = 7;
            RS485Port.DevicePhysicalAddress = 0;
            RS485Port.Parity = Parity.None;
            RS485Port.StopBits = StopBits.None;
            RS485Port.ProtocolType = PROTOCOL_TYPE.SILENT;

            var LAN = (ComboCommPort)sc16_mlg.CommPorts[2];
            LAN.ProtocolType = PROTOCOL_TYPE.SILENT;
            LAN.DevicePhysicalAddress = 0;

            // The combo port's serial and Ethernet sub-ports each get the same fixed values as the
            // standalone ports.
            var serialPort = LAN.SerialPort;
            serialPort.Bitrate = 9600;
            serialPort.DataBits = 7;
            serialPort.DevicePhysicalAddress = 0;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.None;
            serialPort.ProtocolType = PROTOCOL_TYPE.SILENT;

            var ethernetPort = LAN.EthernetPort;
            ethernetPort.DevicePhysicalAddress = 0;
            ethernetPort.DefaultGateway = new byte[4] { 0, 0, 0, 0 };
            ethernetPort.IPAddr = new byte[4] { 0, 0, 0, 0 };
            ethernetPort.SubnetMask = new byte[4] { 0, 0, 0, 0 };
            ethernetPort.Port = 0;
            ethernetPort.IpAlloc = IPAlloc.PERMANENT;

            var SC16Port = (GenericCommPort)sc16_mlg.CommPorts[3];
            SC16Port.Bitrate = 9600;
            SC16Port.DevicePhysicalAddress = 0;

            Reporter.Log(this, Reporter.TYPE.STATUS, "Writing minimum configuration");
            // The clone is taken after every setting is applied and before any I/O, so the fetch
            // overwrites sc16_mlg but not this expected copy.
            var minimalConfiguraation = (SC16_MLG)Common.Library.Cloner.DeepClone(sc16_mlg);

            // The live object is set to CONNECTED before I/O, while the expected clone is set to
            // IN_SYNC with level-one access.
            sc16_mlg.ChangeState(DEVICE_STATE.CONNECTED);
            minimalConfiguraation.ChangeState(DEVICE_STATE.IN_SYNC);
            minimalConfiguraation.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);

            // The order matters: the write sends the minimal settings, and the fetch then loads
            // what the device reports into the same object.
            WriteConfigurationData(sc16_mlg);
            FetchConfigurationData(sc16_mlg);

            var result = sc16_mlg.Equals(minimalConfiguraation);

            if (result)
            {
                Reporter.Status(this, Reporter.STATUS.INFO, "Test zakończony pomyślnie");
                return result;
            }
            else
            {
                Reporter.Status(this, Reporter.STATUS.ERROR, "Test zakończony niepowodzeniem");
                return result;
            }
        }

        /// <summary>
        /// DeepCompareObject descends into properties only for these exact types.
        /// PrimitiveTypeBindingHelper&lt;object&gt; matches only that closed generic type, not
        /// other type arguments.
        /// </summary>
        private Type[] ComparableTypes = new Type[]
        {
            typeof(SerialCommPort),
            typeof(EthernetCommPort),
            typeof(ComboCommPort),
            typeof(AdvancedEthernetCommPort),
            typeof(PrimitiveTypeBindingHelper<object>),
            typeof(SC16_MLG),
            typeof(Track)
        };

        /// <summary>
        /// Deep comparison of two objects
        /// </summary>
        /// <param name="object_1"></param>
        /// <param name="object_2"></param>
        /// <returns></returns>

        private bool DeepCompareObject(object object_1, object object_2)
        {
            // Shortcut to exit
            if (object_1 == null && object_2 == null) return true;
            // A single null is unequal, and two non-null values of different runtime types throw
            // instead of returning false.
            if (object_1 == null || object_2 == null) return false;
            if (object_1.GetType() != object_2.GetType()) throw new ArgumentException("Values to compare are not the same type");

            var type = object_1.GetType();
            if (SC16_MLG && type == typeof(ConfigurationObject))
            {
                return true;
            }
            SC16_MLG = true;
            bool equal = true;
            // Value types are compared by boxed Equals, and strings are equal when string.Compare
            // returns 0.
            if (type.IsValueType)  return Equals(object_1, object_2);
            if (type == typeof(string)) return string.Compare((string)object_1, (string)object_2) == 0;

            if (type == typeof(EnumWrapper))
            {
                var wrapper_1 = object_1 as EnumWrapper;
                var wrapper_2 = object_2 as EnumWrapper;
                return wrapper_1.Value == wrapper_2.Value;
            }

            // Collections must have the same Count and are then compared pairwise in enumeration
            // order. Because of &=, every pair is visited even after a mismatch; for two lists of
            // 3, three recursive compares run.
            if (object_1 is ICollection && object_2 is ICollection)
            {
                var collection_1 = object_1 as ICollection;
                var collection_2 = object_2 as ICollection;

                if (collection_1.Count != collection_2.Count) return false;
                int size = collection_1.Count;

                var enum_1 = collection_1.GetEnumerator();
                var enum_2 = collection_2.GetEnumerator();

                enum_1.MoveNext();
                enum_2.MoveNext();

                for (int i = 0; i < size; i++)
                {
                    equal &= DeepCompareObject(enum_1.Current, enum_2.Current);
                    enum_1.MoveNext();
                    enum_2.MoveNext();
                }
                return equal;
            }
            // A reference type outside ComparableTypes (and not a string, EnumWrapper or
            // collection) is treated as equal without inspection.
            if (!ComparableTypes.Contains(type)) return true;

            // Type.GetProperties returns the public properties, and each pair of values is
            // compared recursively.
            var properties = type.GetProperties();
            foreach (var property in properties)
            {
                equal &= DeepCompareObject(property.GetValue(object_1), property.GetValue(object_2));
            }
            return equal;
        }
        #region

        //Wczytuje z urządzenia całą konfigurację
        private void FetchConfigurationData(ConfigurationObject confObj)
        {
            // Fetching reports progress through a new FetchStatusReporter; writing gets no
            // reporter.
            FetchStatusReporter reporter = new FetchStatusReporter(confObj, true);

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            var task = Core.DataIO.IOTasks.FetchConfigurationTask.Get(confObj, reporter, tokenSource.Token);

            // The token source is never cancelled here, and RunSynchronously runs the task on the
            // calling thread until it finishes.
            task.RunSynchronously();
        }

        //Zapisuje do urządzenia całą konfigurację
        private void WriteConfigurationData(ConfigurationObject confObj)
        {
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            var task = Core.DataIO.IOTasks.WriteConfigurationTask.Get(confObj, tokenSource.Token);

            task.RunSynchronously();
        }
        #endregion
    }
}
