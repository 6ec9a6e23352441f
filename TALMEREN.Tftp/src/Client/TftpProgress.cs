namespace TALMEREN.Tftp.Client {
 using System;
 
 
 /// <summary>
 ///   Shows current progress in file transfer.
 /// </summary>
 public class TftpProgress : IProgress<long> {
  /// <summary>
  ///   Bytes transfered in current frame.
  /// </summary>
  public long LastBytesCount {
   get;
   private set;
  }
  
  /// <summary>
  ///   Bytes transfered overall.
  /// </summary>
  public long TotalBytesCount {
   get;
   private set;
  }
  
  /// <summary>
  ///   Implementation of IProgress inteface.
  /// </summary>
  /// <param name="value">Bytes count transfered in current frame.</param>
  public void Report(long value) {
   // Progress is accumulated here, so one instance counts every byte reported across calls.
   this.LastBytesCount = value;
   this.TotalBytesCount += value;
  }
 }
}
