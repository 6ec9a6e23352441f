namespace TALMEREN.Tftp.Commands {
 using System;
 using System.Linq;
 using Commands.Other;
 using Common.Library;
 
 
 /// <summary>
 ///   Represents DATA TFTP command.
 /// </summary>
 public class Data {
  private Data() {
  }
  
  
  /// <summary>
  /// Operation code representing DATA command frame (always 3).
  /// </summary>
  public static ushort OpCode { get; } = 3;
  
  
  /// <summary>
  ///   Block number of the frame.
  /// </summary>
  public ushort BlockNumber {
   get;
   private set;
  }

  /// <summary>
  ///   Block bytes sent in the frame.
  /// </summary>
  public byte[] Bytes {
   get;
   private set;
  }
  
  
  /// <summary>
  ///   Parses received data from TFTP frame into DATA command representation.
  /// </summary>
  /// <param name="receivedFrame">TFTP frame represented by bytes array.</param>
  /// <returns>Object representing DATA command.</returns>
  public static Data Parse(byte[] receivedFrame) {
   // A DATA frame with exactly 4 bytes is valid and carries an empty block.
   if (receivedFrame.Length < 4) {
    throw new ArgumentException("Frame too short for Data command");
   }
   if (Translator.ToUInt16(receivedFrame, 0, Endianness.BigEndian) != Data.OpCode) {
    throw new ArgumentException("Frame has different opcode that Data command");
   }
   return new Data {
    BlockNumber = Translator.ToUInt16(receivedFrame, 2, Endianness.BigEndian),
    Bytes       = receivedFrame.Skip(4).ToArray()
   };
  }

  /// <summary>
  /// Crates DATA frame.
  /// </summary>
  /// <param name="blockNumber">Block number to be send.</param>
  /// <param name="bytes">Contents of the block.</param>
  /// <param name="count">Count of bytes to be sent (allow smaller bytes array than count.)</param>
  /// <returns>TFTP frame represented by bytes array containing DATA command.</returns>
  public static byte[] Create(int blockNumber, byte[] bytes, int count) {
   // There is no wraparound: block numbers above 65535 are refused.
   if (blockNumber < 0 || blockNumber > UInt16.MaxValue) {
    throw new ArgumentException("Block number value out of bounds");
   }
   using (var builder = new TftpFrameBuilder()) {
    builder.WriteUInt16(Data.OpCode);
    builder.WriteUInt16((ushort)blockNumber);
    // Only the first count bytes are written, so a reused 512 byte buffer can carry a shorter last
    // block.
    builder.WriteBytes(bytes, count);
    return builder.GetFrame();
   }
  }
 }
}
