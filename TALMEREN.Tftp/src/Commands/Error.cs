namespace TALMEREN.Tftp.Commands {
 using System;
 using System.Linq;
 using System.Text;
 using Commands.Other;
 using Common.Library;
 
 
 /// <summary>
 ///   Represents ERROR TFTP command.
 /// </summary>
 public class Error {
  private Error() {
  }
  
  
  /// <summary>
  /// Operation code representing Error command frame (always 5).
  /// </summary>
  public static ushort OpCode { get; } = 5;
  
  
  /// <summary>
  ///   Error code.
  /// </summary>
  public ushort ErrorCode {
   get;
   private set;
  }
  
  /// <summary>
  ///   Error cause represented by human readable string.
  /// </summary>
  public string ErrorMsg {
   get;
   private set;
  }
  
  
  /// <summary>
  ///   Parses received data from TFTP frame into Error command representation.
  /// </summary>
  /// <param name="receivedFrame">TFTP frame represented by bytes array.</param>
  /// <returns>Object representing Error command.</returns>
  public static Error Parse(byte[] receivedFrame) {
   // The minimum is opcode plus error code. A message terminator is also checked below.
   if (receivedFrame.Length < 4) {
    throw new ArgumentException("Frame too short for Error command");
   }
   if (Translator.ToUInt16(receivedFrame, 0, Endianness.BigEndian) != Error.OpCode) {
    throw new ArgumentException("Frame has different opcode that Error command");
   }
   // The message must be zero terminated, so a 4 byte frame fails this check.
   if (receivedFrame[receivedFrame.Length-1] != 0) {
    throw new ArgumentException("Frame has invalid format for Error command");
   }
   return new Error {
    ErrorCode = Translator.ToUInt16(receivedFrame, 2, Endianness.BigEndian),
    ErrorMsg  = Encoding.ASCII.GetString(receivedFrame, 4, receivedFrame.Length-5)
   };
  }

  /// <summary>
  /// Creats Error frame.
  /// </summary>
  /// <param name="errorCode">Error code.</param>
  /// <param name="errorMsg">Error cause as human readable string.</param>
  /// <returns>TFTP frame represented by bytes array containing ERROR command.</returns>
  public static byte[] Create(int errorCode, string errorMsg) {
   // The error code must fit in two bytes.
   if (errorCode < 0 || errorCode > UInt16.MaxValue) {
    throw new ArgumentException("Block number value out of bounds");
   }
   using (var builder = new TftpFrameBuilder()) {
    builder.WriteUInt16(Error.OpCode);
    builder.WriteUInt16((ushort)errorCode);
    // Non-ASCII characters are replaced during encoding. A null message throws.
    builder.WriteBytes(Encoding.ASCII.GetBytes(errorMsg));
    builder.WriteByte(0);
    return builder.GetFrame();
   }
  }
 }
}
