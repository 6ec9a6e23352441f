namespace TALMEREN.Tftp.Encapsulators {
 using System;
 using System.Linq;
 using Common.Library.Calculations.Crc16;
 using TALMEREN.Tftp.Encapsulators.Interfaces;
 
 
 /// <summary>
 ///   Encapsulator that encapsulates TFTP frame into Modbus data and vice versa.
 /// </summary>
 public class ModbusEncapsulator : IEncapsulator {
  /// <summary>
  ///   Constructs new object.
  /// </summary>
  /// <param name="deviceAddress">Device address on serial bus.</param>
  public ModbusEncapsulator(byte deviceAddress) {
   this._deviceAddress = deviceAddress;
  }
  
  /// <summary>
  ///   Decapsulates TFTP frame from another protocol's frame.
  /// </summary>
  /// <param name="receivedFrame">Full received frame.</param>
  /// <returns>TFTP frame.</returns>
  public byte[] Decapsulate(byte[] receivedFrame) {
   // Strips a 3 byte header and 2 trailing CRC bytes, and leaves index 0 free as a zero byte. A 10 byte
   // frame gives 6 bytes: a zero, then frame bytes 3 to 7.
   byte[] tftpData = new byte[receivedFrame.Length-5+1];
   // Copying starts at offset 3, so the whole payload is kept and the CRC bytes are dropped.
   Array.Copy(receivedFrame, 3, tftpData, 1, tftpData.Length-1);
   return tftpData;
  }

  /// <summary>
  ///   Encapsulates TFTP frame into another protocol's frame.
  /// </summary>
  /// <param name="tftpFrame">TFTP frame byte data.</param>
  /// <returns>Encapsulated data into new protocol frame.</returns>
  public byte[] Encapsulate(byte[] tftpFrame) {
   // The layout is 3 header bytes, the TFTP frame without its first byte, and 2 CRC bytes. A 4
   // byte TFTP frame gives 3+3+2 = 8 bytes, so total length is tftpFrame.Length + 4.
   byte[] toReturn = new byte[3+tftpFrame.Length-1+2];
   Array.Copy(tftpFrame, 1, toReturn, 3, tftpFrame.Length-1);
   toReturn[0] = this._deviceAddress;
   toReturn[1] = ModbusEncapsulator.MODBUS_FUNC_FOR_TFTP;
   // The length byte wraps for frames longer than 256 bytes, for example 517-1 = 516 is stored as
   // 4.
   toReturn[2] = (byte) (tftpFrame.Length-1);
   // The CRC covers everything except its own two bytes. BitConverter uses the machine's byte
   // order, which is little-endian on common platforms.
   var crc     = BitConverter.GetBytes(Crc16.Compute(toReturn.Take(toReturn.Length-2).ToArray()));
   toReturn[toReturn.Length-2] = crc[0];
   toReturn[toReturn.Length-1] = crc[1];
   return toReturn;
  }


  
  
  private const byte MODBUS_FUNC_FOR_TFTP = 100;
  private readonly byte _deviceAddress;
 }
}
