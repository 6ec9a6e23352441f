using System;

namespace IxvoNix.Connect.Protocols.TALMEREN
{
    /// <summary>
    /// Builds the inner frame body only; the start bytes, length, checksum and end byte are added
    /// later by TALMERENProtocol.BuildFrame.
    /// </summary>
    public static class TALMERENFrameFactory
    {
        /// <summary>
        /// Creates a question/order frame for TALMERENProtocol consumption
        /// </summary>
        /// <param name="data">Data which we wish to pass</param>
        /// <param name="deviceType"></param>
        /// <param name="deviceAddress"></param>
        /// <param name="fieldNum"></param>
        /// <param name="commandType"></param>
        /// <param name="commandNumber"></param>
        /// <param name="special"></param>
        /// <returns>Ordered/requested frame in byte array</returns>
        public static byte[] Create(byte[] data, byte deviceType, byte deviceAddress, byte fieldNum, Enum commandType, byte commandNumber, byte special = 0x00)
        {
            byte[] content = data ?? new byte[] { };
            // Order frames always carry exactly 20 payload bytes: shorter data is padded with
            // zeros and anything past 20 is cut off.
            if (commandType.GetType() == typeof(ORDERTYPE))
            {
                content = new byte[20];
                // With null data an order frame still gets 20 zero bytes from the array
                // initialisation.
                if (data != null)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        if (i < data.Length)
                        {
                            content[i] = data[i];
                        }
                        else
                        {
                            content[i] = 0x00;
                        }
                    }
                }
            }

            // The length goes through a byte cast, so a payload over 249 bytes wraps around and
            // the indexing loop below throws IndexOutOfRangeException.
            var frame = new byte[(byte)(content.Length + 6)];
            frame[0] = deviceType;
            frame[1] = deviceAddress;
            frame[2] = fieldNum;
            // Takes the enum's numeric value, so ORDERTYPE.SERIAL gives 0x89 and
            // QUESTIONTYPE.SERIAL gives 0x09.
            frame[3] = (byte)Convert.ToInt32(commandType);
            frame[4] = commandNumber;
            frame[5] = special;
            for (int i = 0; i < content.Length; i++)
            {
                frame[i + 6] = content[i];
            }
            return frame;
        }
    }
}
