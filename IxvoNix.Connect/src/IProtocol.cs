using System;

namespace IxvoNix.Connect
{
    /// <summary>
    /// Interface for connection protocols
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// Faults and Count are counted per protocol instance, and only TALMERENProtocol updates them in
        /// the code shown.
        /// </summary>
        uint Faults { get; set; }
        uint Count { get; set; }

        /// <summary>
        /// Parse connection medium input to return processed raw data
        /// </summary>
        /// <param name="medium"></param>
        /// <param name="requestType">Type of request being executed</param>
        /// <returns></returns>
        byte[] ParseIn(IConnectionMedium medium, REQUESTTYPE requestType = REQUESTTYPE.WRITE);

        /// <summary>
        /// Parses ouput from raw data and a connection medium
        /// </summary>
        /// <param name="data"></param>
        /// <param name="medium"></param>
        /// <returns></returns>
        bool ParseOut(byte[] data, IConnectionMedium medium);

        /// <summary>
        /// Transmits and gets a response from medium via parsing
        /// </summary>
        /// <param name="raw">Data to be outputted</param>
        /// <param name="medium">Medium to be outputted</param>
        /// <param name="requestType">Type of request</param>
        /// <returns></returns>
        byte[] Exchange(byte[] raw, IConnectionMedium medium, REQUESTTYPE requestType);

        /// <summary>
        /// Builds a request frame
        /// </summary>
        /// <param name="data"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceAddress"></param>
        /// <param name="fieldNum"></param>
        /// <param name="commandType"></param>
        /// <param name="commandNumber"></param>
        /// <param name="special"></param>
        /// <returns></returns>
        byte[] GetFrame(byte[] data, byte deviceType, byte deviceAddress, byte fieldNum, Enum commandType, byte commandNumber, byte special = 0x00);
        
        /// <summary>
        /// Registers a logger to protocol
        /// </summary>
        /// <param name="logger"></param>
        void Register(EventHandler<string> logger);
    }

    /// <summary>
    /// Order type
    /// </summary>
    public enum ORDERTYPE
    {
        /// <summary>
        /// Program version order
        /// </summary>
        PROGRAM_VER = 0x83,
        /// <summary>
        /// Serial and version order
        /// </summary>
        SERIAL = 0x89,
        /// <summary>
        /// Configuration order
        /// </summary>
        CONFIGURATION = 0x84,
        /// <summary>
        /// Buffer order
        /// </summary>
        BUFFERS = 0x85,
        /// <summary>
        /// Time order
        /// </summary>
        TIME = 0x81,
        /// <summary>
        /// Label order
        /// </summary>
        LABEL = 0x82,
        /// <summary>
        /// Password order
        /// </summary>
        PASSWORD = 0x86,
        /// <summary>
        /// Calender order
        /// </summary>
        CALENDAR = 0x90,

        //Virtual connection
        VIRT_MLC_CONF = 0xA4,
        /// <summary>
        /// Order codes are the matching question codes with the top bit set, for example TIME 0x01
        /// becomes 0x81 and VIRT_MLC_TEXT 0x22 becomes 0xA2.
        /// </summary>
        VIRT_MLC_TEXT = 0xA2
    }

    /// <summary>
    /// Question type
    /// </summary>
    public enum QUESTIONTYPE
    {
        /// <summary>
        /// Time questions
        /// </summary>
        TIME = 0x01,
        /// <summary>
        /// Label questions
        /// </summary>
        LABEL = 0x02,
        /// <summary>
        /// Program version questions
        /// </summary>
        PROGRAM_VER = 0x03,
        /// <summary>
        /// Serial questions
        /// </summary>
        SERIAL = 0x09,
        /// <summary>
        /// Configuration questions
        /// </summary>
        CONFIGURATION = 0x04,
        /// <summary>
        /// Buffers questions
        /// </summary>
        BUFFERS = 0x05,
        /// <summary>
        /// Password questions
        /// </summary>
        PASSWORD = 0x06,
        /// <summary>
        /// WhoIs questions
        /// </summary>
        WHOIS = 0x09,
        /// <summary>
        /// Presence questions
        /// </summary>
        PRESENCE = 0x08,
        /// <summary>
        /// Calendar questions
        /// </summary>
        CALENDAR = 0x10,
        /// <summary>
        /// Logic points questions
        /// </summary>
        LOGIC_POINTS = 0x0F,
        //Virtual connection
        VIRT_MLC_CONF = 0x24,
        /// <summary>
        /// SERIAL and WHOIS share 0x09, so a value cannot be told apart by its name.
        /// </summary>
        VIRT_MLC_TEXT = 0x22,
        VIRT_MLC_BUFFERS = 0x25
    }

    /// <summary>
    /// Type of requesting from device
    /// </summary>
    public enum REQUESTTYPE
    {
        /// <summary>
        /// Read operation
        /// </summary>
        READ = 0x01,
        /// <summary>
        /// Both protocols multiply these values by 50 ms to get the read timeout, so the numbers
        /// set how long a read can wait.
        /// </summary>
        READ_VIRT = 0x02,
        /// <summary>
        /// Write operation
        /// </summary>
        WRITE = 0x05,
    }
}
