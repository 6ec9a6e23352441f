/*
 * Builds an unstarted task that writes one configuration object to its device. The info step and
 * the optional service steps wrap the configuration and label writes. The snapshot from Translate
 * becomes the new Basis only when every write was confirmed. Any failure sets DEVICE_STATE.ERROR;
 * a cancellation rethrows on the token, and other failures are rethrown as a bare Exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.DataIO.IOTasks
{
    public class WriteConfigurationTask
    {
        public static Task Get(ConfigurationObject target, CancellationToken ct)
        {
            return new Task(() =>
            {
                bool success = true;
                try
                {
                    // A device that is not connected is marked out of sync before writing starts.
                    if (target.State != DEVICE_STATE.CONNECTED)
                    {
                        target.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                    }

                    ct.ThrowIfCancellationRequested();
                    Reporter.Status(target, Reporter.STATUS.BUSY, "Zapisywanie konfiguracji: " + target.Name);
                    Reporter.Log(target, Reporter.TYPE.INFO,"Started writing configuration to device: " + target.Name);
                    // Translation runs before any write, so Basis records exactly what was sent.
                    List<byte[]>newConfiguration = target.Translate();

                    MLGBase mlg;
                    if ((mlg = target as MLGBase) != null)
                    {
                        mlg.InfoStrategy.Write(mlg, ct);
                    }

                    target.ServiceStrategy?.PreWrite(target, ct);
                    
                    // Because &= evaluates both operands, the label write runs even if this write
                    // fails; the combined result is checked only after PostWrite.
                    success &= target.WriterStrategy.WriteAllConfiguration(target, ct, Reporter.Status);
                    
                    success &= target.WriterStrategy.WriteAllLabels(target, ct, Reporter.Status);

                    target.ServiceStrategy?.PostWrite(target, ct);

                    if (!success)
                    {
                        throw new InvalidOperationException("At least one configuration write request got no confirmation");
                    }

                    target.Basis = newConfiguration;
                    target.ChangeState(DEVICE_STATE.IN_SYNC);
                    Reporter.Log(target, Reporter.TYPE.INFO, "Successfully written configuration to device.");
                }
                catch (OperationCanceledException)
                {
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Writing operation cancelled");
                    target.ChangeState(DEVICE_STATE.ERROR);
                    // Rethrows through the task's own token so the task ends Canceled and does not
                    // complete normally.
                    ct.ThrowIfCancellationRequested();
                }
                catch (InvalidOperationException ie)
                {
                    Reporter.Log(target, Reporter.TYPE.ERROR, ie.Message);
                    target.ChangeState(DEVICE_STATE.ERROR);
                    throw new Exception();
                }
                catch (Exception e)
                {
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Exception while writing configuration: " + e.GetType().Name);
                    target.ChangeState(DEVICE_STATE.ERROR);
                    throw new Exception();
                }
                
            }, ct);
        }
    }
}
