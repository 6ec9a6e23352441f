namespace TALMEREN.Tftp.Connection.Interfaces {
 using System;
 using System.Threading.Tasks;
 
 
 /// <summary>
 ///   Interface for Tftp network connection
 /// </summary>
 public interface ITftpConnection : IDisposable {
  /// <summary>
  /// Writes byte array into open interface and reads response data to
  /// return them as result.
  /// </summary>
  /// <param name="frame">Bytes to write into interface (usually network.)</param>
  /// <returns>Received data.</returns>
  Task<byte[]> ExchangeAsync(byte[] frame);
 }
}
