/*
 * Builds an unstarted task that probes the device at the top of the configuration hierarchy. It
 * sends a request frame and expects an answer, trying up to five times. A reply on any attempt
 * ends the task successfully. Five unanswered attempts disable the device and fault the task.
 * Cancellation sets the ERROR state and rethrows. Any other exception sets ERROR and faults the
 * task.
 */
using IxvoNix.Connect;
using IxvoNix.Core.ConcreteModels.MLG;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOTasks
{
    public class CheckConnectionTask
    {
        public static Task Get(ConfigurationObject confObj, CancellationToken ct)
        {
            return new Task(() =>
            {
                // Every exchange goes through the hierarchy top's Connection and interface
                // address, not through those of the object that was passed in.
                ConfigurationObject target = confObj.GetHierarchyTop();
                try
                {
                    for (int i = 0; i < 5; i++)
                    {
                        ct.ThrowIfCancellationRequested();
                        byte[] frame = target.Connection.Protocol.GetFrame(null, 0xFF, target.Connection.deviceInterfaceAddress, 0x00, QUESTIONTYPE.ST_INSTANCE, 0x00);
                        // A null reply counts as a failed attempt. For example, five nulls in a
                        // row leave the loop and throw TimeoutException.
                        if (target.Connection.Exchange(frame, REQUESTTYPE.ANSWER_REQUIRED) == null)
                        {
                            continue;
                        }
                        return;
                    }
                    throw new TimeoutException();
                }
                catch (OperationCanceledException)
                {
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Check connection operation cancelled");
                    target.ChangeState(DEVICE_STATE.ERROR);
                    // This rethrows only when the token itself is cancelled, leaving the task
                    // Canceled. A cancellation exception from another source is logged and the
                    // task then completes normally.
                    ct.ThrowIfCancellationRequested();
                }
                catch (TimeoutException)
                {
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Device did not respond to 09 request, connection lost");
                    Reporter.Status(target, Reporter.STATUS.ERROR, "Utracono połączenie z urządzeniem");
                    target.Disable();
                    // An exception thrown from this handler is not caught by the general handler
                    // below, so the task faults with the detail already logged.
                    throw new Exception();
                }
                catch (Exception e)
                {
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Exception while checking connection: " + e.GetType().Name);
                    Reporter.Status(target, Reporter.STATUS.ERROR, "Błąd wewnętrzny aplikacji");
                    target.ChangeState(DEVICE_STATE.ERROR);
                    throw new Exception();
                }
            }, ct); ;
        }
    }
}
