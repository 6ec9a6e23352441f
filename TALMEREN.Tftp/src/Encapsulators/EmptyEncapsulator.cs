namespace TALMEREN.Tftp.Encapsulators {
 using System.Linq;
 using TALMEREN.Tftp.Encapsulators.Interfaces;
 
 
 /// <summary>
 ///   Empty encapsulator that does nothing at all.
 /// </summary>
 public class EmptyEncapsulator : IEncapsulator {
  /// <summary>
  ///   Decapsulates TFTP frame from another protocol's frame.
  /// </summary>
  /// <param name="receivedFrame">Full received frame.</param>
  /// <returns>TFTP frame.</returns>
  public byte[] Decapsulate(byte[] receivedFrame) {
   // The received frame is returned as is, so the caller gets the very same array it passed in.
   return receivedFrame;
  }
  
  /// <summary>
  ///   Encapsulates TFTP frame into another protocol's frame.
  /// </summary>
  /// <param name="tftpFrame">TFTP frame byte data.</param>
  /// <returns>Encapsulated data into new protocol frame.</returns>
  public byte[] Encapsulate(byte[] tftpFrame) {
   // No wrapping is applied, so the TFTP frame goes to the connection unchanged.
   return tftpFrame;
  }
 }
}
