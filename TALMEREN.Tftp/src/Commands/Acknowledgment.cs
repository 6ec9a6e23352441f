namespace TALMEREN.Tftp.Commands {
 using System;
 using System.Linq;
 using Common.Library;
 
 
 /// <summary>
 ///   Represents ACK TFTP command.
 /// </summary>
 public class Acknowledgment {
  private Acknowledgment() {
  }
  
  
  /// <summary>
  /// Operation code representing ACK command frame (always 4).
  /// </summary>
  public static ushort OpCode { get; } = 4;
  
  
  /// <summary>
  ///   Block number of frame to be acknowledged.
  /// </summary>
  public ushort BlockNumber {
   get;
   private set;
  }
  
  
  /// <summary>
  ///   Parses received data from TFTP frame into ACK command representation.
  /// </summary>
  /// <param name="receivedFrame">TFTP frame represented by bytes array.</param>
  /// <returns>Object representing ACK command.</returns>
  public static Acknowledgment Parse(byte[] receivedFrame) {
   // An ACK is exactly opcode plus block number. Extra bytes are ignored.
   if (receivedFrame.Length < 4) {
    throw new ArgumentException("Frame too short for Acknowledgment command");
   }
   if (Translator.ToUInt16(receivedFrame, 0, Endianness.BigEndian) != Acknowledgment.OpCode) {
    throw new ArgumentException("Frame has different opcode that Acknowledgment command");
   }
   return new Acknowledgment {
    BlockNumber = Translator.ToUInt16(receivedFrame, 2, Endianness.BigEndian)
   };
  }
  
  /// <summary>
  ///   Creates ACK frame.
  /// </summary>
  /// <param name="blockNumber">Number of block to be acknowledged.</param>
  /// <returns>TFTP frame represented by bytes array containing ACK command.</returns>
  public static byte[] Create(int blockNumber) {
   // The block number must fit in two bytes, 0 to 65535.
   if (blockNumber < 0 || blockNumber > UInt16.MaxValue) {
    throw new ArgumentException("Block number value out of bounds");
   }
   var toReturn = new byte[4];
   Translator.InsertUInt16(Acknowledgment.OpCode, toReturn, 0, Endianness.BigEndian);
   // The block number is stored big-endian after the opcode. Block 258 becomes 0x01 0x02.
   Translator.InsertUInt16((ushort)blockNumber, toReturn, 2, Endianness.BigEndian);
   return toReturn;
  }
 }
}
