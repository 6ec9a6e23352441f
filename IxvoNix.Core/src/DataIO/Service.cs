/*
 * Sends one-frame service orders to the device through a ConfigurationObject's connection and
 * reports the outcome only through Reporter. Each public method logs what it is about to send and
 * calls SendServiceOrder. When CanWrite is false, SendServiceOrder only reports a status error and
 * returns.
 */
using IxvoNix.Connect.Enums;
using System.Threading.Tasks;
using Common.Library;

namespace IxvoNix.Core.DataIO
{
    /// <summary>
    /// Class responsible for sending Service Orders to device.
    /// </summary>
    public static class Service
    {
        /// <summary>
        /// These values are cast straight to ORDER_TYPE when the frame is built, so they must match
        /// order codes that the connection layer accepts.
        /// </summary>
        private enum SERVICE_ORDER_TYPE
        {
            READ_FLASH = 0x92,
            WRITE_FLASH = 0x91 // Also known as commit
        }

        /// <summary>
        /// Swap ram memory to it's content stored in flash.
        /// </summary>
        public static async Task ReadFlash(ConfigurationObject confObj)
        {
            Reporter.Log(null, LOG_ENTRY_TYPE.INFO, "Service: sending read_flash order");
            await SendServiceOrder(confObj, SERVICE_ORDER_TYPE.READ_FLASH, 0);
        }

        /// <summary>
        /// Save ram memory to it's flash residency.
        /// </summary>
        public static async Task WriteConfig(ConfigurationObject confObj)
        {
            Reporter.Log(null, LOG_ENTRY_TYPE.INFO, "Service: sending write_flash order");
            await SendServiceOrder(confObj, SERVICE_ORDER_TYPE.WRITE_FLASH, 0);
        }

        public static async Task WriteTexts(ConfigurationObject confObj)
        {
            Reporter.Log(null, LOG_ENTRY_TYPE.INFO, "Service: sending write_texts order");
            // Differs from WriteConfig only in passing order number 1 instead of 0.
            await SendServiceOrder(confObj, SERVICE_ORDER_TYPE.WRITE_FLASH, 1);
        }

        private static async Task SendServiceOrder(ConfigurationObject confObj, SERVICE_ORDER_TYPE type, byte numOrder)
        {
            if(await confObj.CanWrite() == false)
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
                return;
            }

            byte[] Frame = confObj.Connection.CreateFrame(null, (ORDER_TYPE)type, numOrder);

            // Success or failure is only logged, never returned, so callers cannot tell whether
            // the device accepted the order.
            if (await confObj.Connection.ExchangeWriteAsync(Frame, TALMERENUtils.IsConfirmationFrame))
            {
                Reporter.Log(LOG_ENTRY_TYPE.INFO, "Service: write order success");
            }
            else
            {
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Service: write order failure");
            }
        }
    }
}
