namespace TALMEREN.Tftp.Connection {
 using System.Net;
 using TALMEREN.Tftp.Connection.Interfaces;
 
 
 /// <summary>
 ///   Factory for ITftpConnection objects.
 /// </summary>
 public static class TftpConnectionFactory {
  /// <summary>
  ///   Creates new ITftpConnection object.
  /// </summary>
  /// <param name="addres">Address of host.</param>
  /// <param name="port">TFTP port.</param>
  /// <returns>ITftpConnection object.</returns>
  public static ITftpConnection Create(IPAddress addres, int port = 69) {
   // Every connection this factory makes is UDP. Port 69 is the standard TFTP port.
   return new UdpTftpConnection(addres, port);
  }
 } 
}
