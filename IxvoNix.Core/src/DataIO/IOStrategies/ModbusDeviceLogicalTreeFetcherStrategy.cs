/*
 * Prepares a Modbus device by cloning the template that matches the connection's resolved ID,
 * attaching the connection and reading the device clock through its time strategy. No module tree
 * is read from the device, so the children come only from the cloned template.
 */
using System;
using System.Threading;
using Common.Library;
using IxvoNix.Connect;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MAI.Concrete.NAD;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class ModbusDeviceLogicalTreeFetcherStrategy : ILogicalTreeFetcherStrategy
    {
        public MLGBase FetchLogicalTree(DeviceConnection conn, CancellationToken ct,
            Action<object, Reporter.STATUS, string> progressReportAction)
        {
            MLGBase dev;
            if ((dev = (MLGBase)ConfigurationObjectDatabase.instance
                .Devices.Find(x => x.ID == conn.ResolvedID)?.Clone()) == null)
            {
                throw new NullReferenceException();
            }
            
            // A non-Modbus connection returns null instead of throwing, and only after the
            // template lookup, so callers must check for null.
            if (conn.ProtocolType != CONNECTIONPROTOCOLTYPE.Modbus)
            {
                Reporter.Status(this, Reporter.STATUS.ERROR, "Wybrane urządzenie nie obsługuje danego protokołu");
                return null;
            }
            dev.ReassignParentStatus();
            dev.RestoreOrder();
            dev.ChangeConnection(conn);
            // This is the only step that receives the cancellation token.
            dev.TimeStrategy.FetchTime(dev, ct);
            
            progressReportAction.Invoke(this, Reporter.STATUS.NORMAL, "Zakończono pobieranie struktury logicznej urządzenia");
            return dev;
        }
    }
}
