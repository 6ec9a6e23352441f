namespace TALMEREN.Tftp.Commands.Other {
 using System;
 using System.IO;
 
 
 /// <summary>
 /// Helper class that allows easier construction of TFTP frames.
 /// </summary>
 public class TftpFrameBuilder : IDisposable {
  /// <summary>
  ///   Constructs new object.
  /// </summary>
  public TftpFrameBuilder() {
   this._stream = new MemoryStream();
  }
  
  
  /// <summary>
  ///   Writes 16 bit unsigned number into frame.
  /// </summary>
  /// <param name="value">16 bit unsigned value.</param>
  public void WriteUInt16(ushort value) {
   if (this._disposed) {
    throw new InvalidOperationException("Object is already disposed of");
   }
   // The high byte is written first, which gives the big-endian order TFTP uses.
   this._stream.WriteByte((byte)(value >> 8));
   this._stream.WriteByte((byte)(value & 0xFF));
  }
  
  /// <summary>
  ///   Writes 8 bit unsigned number into frame.
  /// </summary>
  /// <param name="b">8 bit unsigned value.</param>
  public void WriteByte(byte b) {
   if (this._disposed) {
    throw new InvalidOperationException("Object is already disposed of");
   }   
   this._stream.WriteByte(b);
  }
  
  /// <summary>
  ///   Writes bytes from array into frame.
  /// </summary>
  /// <param name="data">8 bit unsigned values array.</param>
  public void WriteBytes(byte[] data) {
   if (this._disposed) {
    throw new InvalidOperationException("Object is already disposed of");
   }   
   this._stream.Write(data, 0, data.Length);
  }
  
  /// <summary>
  ///   Writes bytes from array into frame.
  /// </summary>
  /// <param name="data">8 bit unsigned values array.</param>
  /// <param name="count">Count of bytes to be written.</param>
  public void WriteBytes(byte[] data, int count) {
   if (this._disposed) {
    throw new InvalidOperationException("Object is already disposed of");
   }
   // count may be smaller than data.Length so a partly filled buffer can be written.
   this._stream.Write(data, 0, count);
  }
  
  /// <summary>
  /// Returns constructed frame as 8 bit unsigned values array.
  /// </summary>
  /// <returns>Array containing TFTP frame data.</returns>
  public byte[] GetFrame() {
   if (this._disposed) {
    throw new InvalidOperationException("Object is already disposed of");
   }
   // GetBuffer returns the whole internal buffer, which can be longer than the written data, so
   // only Length bytes are copied.
   var temp   = this._stream.GetBuffer();
   var toReturn = new byte[this._stream.Length];
   Array.Copy(temp, 0, toReturn, 0, toReturn.Length);
   return toReturn;
  }
  
  /// <summary>
  ///   Desposes of objects and frees its resources.
  /// </summary>
  public void Dispose() {
   // Dispose can be called more than once. After it, every write and GetFrame throws.
   if (this._disposed == false) {
    this._stream.Dispose();
    this._disposed = true;
   }
  }
  
  
  
  private readonly MemoryStream      _stream;
  private          bool              _disposed;
 }
}
