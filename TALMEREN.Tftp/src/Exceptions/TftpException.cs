namespace TALMEREN.Tftp.Exceptions {
 using System;
 
 
 /// <summary>
 ///   Failure of a TFTP transfer.
 /// </summary>
 public class TftpException : Exception {
  public TftpException(string message) : base(message) {
  }
  
  public TftpException(string message, Exception innerException) : base(message, innerException) {
  }
 }
}
