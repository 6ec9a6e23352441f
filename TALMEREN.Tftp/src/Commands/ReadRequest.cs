namespace TALMEREN.Tftp.Commands {
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using System.Text;
 using Commands.Enums;
 using Commands.Other;
 using Common.Library;
 
 
 /// <summary>
 ///   Represents Read Request TFTP command.
 /// </summary>
 public class ReadRequest {
  private ReadRequest() {
  }
  
  
  /// <summary>
  ///   Operation code representing RRQ type command frame (always 1).
  /// </summary>
  public static ushort OpCode { get; } = 1; 
  
  
  /// <summary>
  /// Name of file to be read from device.
  /// </summary>
  public string FileName {
   get;
   private set;
  }
  
  /// <summary>
  ///   Transfer mode, always OCTET; given for completeness sake only.
  /// </summary>
  public TFTP_MODE Mode {
   get;
   private set;
  }
  
  
  /// <summary>
  ///   Parses received data from TFTP frame into RRQ command representation.
  /// </summary>
  /// <param name="receivedFrame">TFTP frame represented by bytes array.</param>
  /// <returns>Object representing RRQ command.</returns>
  public static ReadRequest Parse(byte[] receivedFrame) {
   // The minimum frame is the 2 byte opcode plus a one character name and its terminator.
   if (receivedFrame.Length < 4) {
    throw new ArgumentException("Frame too short for ReadRequest command");
   }
   if (Translator.ToUInt16(receivedFrame, 0, Endianness.BigEndian) != ReadRequest.OpCode) {
    throw new ArgumentException("Frame has different opcode that ReadRequest command");
   }
   // A request must end with a zero byte terminating the mode string.
   if (receivedFrame[receivedFrame.Length-1] != 0) {
    throw new ArgumentException("Frame has invalid format for ReadRequest command");
   }
   
   // Find mode
   var foundIndex = receivedFrame.Skip(2).ToList().FindIndex(x => x == 0);
   if (foundIndex < 0) {
    throw new ArgumentException("Frame has invalid format for ReadRequest command");
   }

   var fileName    = Encoding.ASCII.GetString(receivedFrame, 2, foundIndex);
   // The mode starts after the name's terminator at foundIndex+3. It ends at the next zero byte,
   // which precedes any options.
   var modeEnd     = Array.IndexOf(receivedFrame, (byte)0, foundIndex+3);
   var modeStr     = Encoding.ASCII.GetString(receivedFrame, foundIndex+3, modeEnd-foundIndex-3);
   // Parsing is case insensitive through ToUpper. An unknown mode throws ArgumentException.
   var mode        = (TFTP_MODE)Enum.Parse(typeof(TFTP_MODE), modeStr.ToUpper());
   
   return new ReadRequest {
    FileName = fileName,
    Mode     = mode
   };
  }

  /// <summary>
  ///   Creates RRQ frame.
  /// </summary>
  /// <param name="fileName">File name to be read from device.</param>
  /// <param name="mode">Transfer mode.</param>
  /// <param name="options">Additional TFTP options used for transfer.</param>
  /// <returns>TFTP frame represented by bytes array containing RRQ command.</returns>
  public static byte[] Create(string fileName, TFTP_MODE mode, IEnumerable<TftpOption> options) {
   // Both null and empty names are refused.
   if (string.IsNullOrEmpty(fileName)) {
    throw new ArgumentException("Filename cannot be null");
   }
   using (var builder = new TftpFrameBuilder()) {
    builder.WriteUInt16(ReadRequest.OpCode);
    builder.WriteBytes(Encoding.ASCII.GetBytes(fileName));
    builder.WriteByte(0);
    // The mode is written as a lowercase name, such as "octet".
    builder.WriteBytes(Encoding.ASCII.GetBytes(Enum.GetName(typeof(TFTP_MODE), mode).ToLower()));
    // Here each option is preceded by a zero byte, and the single trailing zero ends the last
    // value. A null option list writes none.
    foreach (var option in options ?? Enumerable.Empty<TftpOption>()) {
     builder.WriteByte(0);
     builder.WriteBytes(Encoding.ASCII.GetBytes(option.Name));
     builder.WriteByte(0);
     builder.WriteBytes(Encoding.ASCII.GetBytes(option.Value));
    } 
    // This zero terminates the mode when there are no options, or the last option value.
    builder.WriteByte(0);
    return builder.GetFrame();
   }
  }
 }
}
