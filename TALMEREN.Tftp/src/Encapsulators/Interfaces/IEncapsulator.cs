namespace TALMEREN.Tftp.Encapsulators.Interfaces {
 /// <summary>
 ///   Encapsulator interface that applies desired encapsulation into
 ///   frames and vice versa.
 /// </summary>
 public interface IEncapsulator {
  /// <summary>
  ///   Encapsulates TFTP frame into another protocol's frame.
  /// </summary>
  /// <param name="tftpFrame">TFTP frame byte data.</param>
  /// <returns>Encapsulated data into new protocol frame.</returns>
  byte[] Encapsulate(byte[] tftpFrame);
  /// <summary>
  ///   Decapuslates TFTP frame from another protocol's frame.
  /// </summary>
  /// <param name="receivedFrame">Full received frame.</param>
  /// <returns>TFTP frame.</returns>
  byte[] Decapsulate(byte[] receivedFrame);
 }
}
