namespace TALMEREN.Tftp.Commands {
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using System.Text;
 using Commands.Enums;
 using Commands.Other;
 using Common.Library;
 
 
 /// <summary>
 ///   Represents Write Request TFTP command.
 /// </summary>
 public class WriteRequest {
  private WriteRequest() {
  }
  
  
  /// <summary>
  ///   Operation code representing WRQ type command frame (always 2).
  /// </summary>
  public static ushort OpCode { get; } = 2; 
  
  
  /// <summary>
  /// Name of file to be written to device.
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
  ///   Parses received data from TFTP frame into WRQ command representation.
  /// </summary>
  /// <param name="receivedFrame">TFTP frame represented by bytes array.</param>
  /// <returns>Object representing WRQ command.</returns>
  public static WriteRequest Parse(byte[] receivedFrame) {
   // Minimum frame: 2 opcode bytes, one name byte, and terminator.
   if (receivedFrame.Length < 4) {
    throw new ArgumentException("Frame too short for WriteRequest command");
   }
   if (Translator.ToUInt16(receivedFrame, 0, Endianness.BigEndian) != WriteRequest.OpCode) {
    throw new ArgumentException("Frame has different opcode that WriteRequest command");
   }
   // The request must end with the mode string's zero terminator.
   if (receivedFrame[receivedFrame.Length-1] != 0) {
    throw new ArgumentException("Frame has invalid format for WriteRequest command");
   }
   
   // Find mode
   var foundIndex = receivedFrame.Skip(2).ToList().FindIndex(x => x == 0);
   if (foundIndex < 0) {
    throw new ArgumentException("Frame has invalid format for WriteRequest command");
   }

   var fileName    = Encoding.ASCII.GetString(receivedFrame, 2, foundIndex);
   // The mode starts one byte after the name terminator, at foundIndex+3, and stops at its own
   // zero terminator, so any option bytes that follow are not part of the mode.
   var modeEnd     = Array.IndexOf(receivedFrame, (byte)0, foundIndex+3);
   var modeStr     = Encoding.ASCII.GetString(receivedFrame, foundIndex+3, modeEnd-foundIndex-3);
   // The mode is matched case-insensitively through ToUpper. An unknown mode throws.
   var mode        = (TFTP_MODE)Enum.Parse(typeof(TFTP_MODE), modeStr.ToUpper());
   
   return new WriteRequest {
    FileName = fileName,
    Mode     = mode
   };
  }

  /// <summary>
  ///   Creates WRQ frame.
  /// </summary>
  /// <param name="fileName">File name to be written to device.</param>
  /// <param name="mode">Transfer mode.</param>
  /// <param name="options">Additional TFTP options used for transfer.</param>
  /// <returns>TFTP frame represented by bytes array containing WRQ command.</returns>
  public static byte[] Create(string fileName, TFTP_MODE mode, IEnumerable<TftpOption> options = null) {
   // Null and empty names are both rejected.
   if (string.IsNullOrEmpty(fileName)) {
    throw new ArgumentException("Filename cannot be null");
   }
   using (var builder = new TftpFrameBuilder()) {
    builder.WriteUInt16(WriteRequest.OpCode);
    builder.WriteBytes(Encoding.ASCII.GetBytes(fileName));
    builder.WriteByte(0);
    builder.WriteBytes(Encoding.ASCII.GetBytes(Enum.GetName(typeof(TFTP_MODE), mode).ToLower()));
    // Every string field, including each option, carries its own zero terminator, so the frame
    // always ends in 0.
    builder.WriteByte(0);
    foreach (var option in options ?? Enumerable.Empty<TftpOption>()) { // For each if options is null is empty enumerable
     builder.WriteBytes(Encoding.ASCII.GetBytes(option.Name));
     builder.WriteByte(0);
     builder.WriteBytes(Encoding.ASCII.GetBytes(option.Value));
     builder.WriteByte(0);
    } 
    return builder.GetFrame();
   }
  }
 }
}
