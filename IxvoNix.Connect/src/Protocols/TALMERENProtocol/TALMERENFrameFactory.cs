using System;
using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol
{
    /// <summary>
    /// Fabryka ramek
    /// </summary>
    public static class TALMERENFrameFactory
    {
        /// <summary>
        /// Tworzy ramkę wysyłaną za pomocą protokołu TALMEREN.
        /// </summary>
        /// <param name="data">Dane zawierające polecenie</param>
        /// <param name="deviceType">Typ urządzenia</param>
        /// <param name="deviceAddress">Adres urządzenia</param>
        /// <param name="fieldNum">Numer pola/przekaźnika/linii</param>
        /// <param name="commandType">Typ polecenia</param>
        /// <param name="commandNumber">Nummer polecenia</param>
        /// <param name="special">Specjalne działanie</param>
        /// <returns></returns>
        public static byte[] Create(byte[] data, byte deviceType, byte deviceAddress, byte fieldNum, Enum commandType, byte commandNumber, byte special = 0)
        {
            // Only ORDER_TYPE commands carry a data field; other command types yield a 6-byte
            // header-only frame.
            var dataDomain = new byte[0];

            if (commandType is ORDER_TYPE)
            {
                // The data field is fixed at 20 bytes: shorter data is zero padded, longer data is
                // truncated. Null data gives 20 zeros.
                dataDomain = new byte[20];
                if (data != null)
                {
                    for (var i = 0; i < 20; i++)
                    {
                        dataDomain[i] = i < data.Length ? data[i] : (byte)0;
                    }
                }
            }

            // Example: an order command gives 6 + 20 = 26 bytes, which BuildFrame later wraps to
            // 32.
            var frameData = new byte[dataDomain.Length + 6];

            frameData[0] = deviceType;
            frameData[1] = deviceAddress;
            frameData[2] = fieldNum;
            // Convert.ToByte throws OverflowException if the enum value is above 255.
            frameData[3] = Convert.ToByte(commandType);
            frameData[4] = commandNumber;
            frameData[5] = special;

            for (var y = 0; y < dataDomain.Length; y++)
            {
                frameData[y + 6] = dataDomain[y];
            }
            return frameData;
        }
    }
}
