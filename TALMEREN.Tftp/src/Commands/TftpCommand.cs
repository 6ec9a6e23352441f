namespace TALMEREN.Tftp.Commands {
 using System;
 using Commands.Enums;
 using Commands.Other;
 using Common.Library;
 
 
 /// <summary>
 ///   Class for TFTP command creation.
 /// </summary>
 public static class TftpCommand {
  /// <summary>
  ///   Parses TFTP frame and returns its type.
  /// </summary>
  /// <param name="frame">TFTP frame.</param>
  /// <returns>Type of command contained in the frame.</returns>
  public static TFTP_COMMAND_TYPE ParseType(byte[] frame) {
   // The opcode takes the first two bytes, big-endian.
   if (frame.Length < 2) {
    throw new ArgumentException("Not enough data");
   }
   ushort opCode = Translator.ToUInt16(frame, 0, Endianness.BigEndian);
   // Only opcodes 1 to 5 are accepted, so INVALID (0) is never returned.
   if (opCode < 1 || opCode > 5) {
    throw new ArgumentException("Invalid op code");
   }
   return (TFTP_COMMAND_TYPE)opCode;
  }
 }
}
