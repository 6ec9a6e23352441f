namespace TALMEREN.Tftp.Client {
 using System;
 using System.Net;
 using System.Threading.Tasks;
 using TALMEREN.Tftp.Channel;
 using TALMEREN.Tftp.Connection;
 using TALMEREN.Tftp.Connection.Interfaces;
 
 
 /// <summary>
 ///   TFTP client: runs read and write channels over one connection and reports their progress.
 /// </summary>
 public class TftpClient : IDisposable {
  /// <summary>
  ///   Constructs client over given connection; the client owns it from now on.
  /// </summary>
  /// <param name="connection">Connection to device.</param>
  public TftpClient(ITftpConnection connection) {
   this.Connection = connection ?? throw new ArgumentNullException(nameof(connection));
  }
  
  /// <summary>
  ///   Constructs client over UDP connection.
  /// </summary>
  /// <param name="address">Address of host.</param>
  /// <param name="port">TFTP port.</param>
  public TftpClient(IPAddress address, int port) : this(TftpConnectionFactory.Create(address, port)) {
  }
  
  
  /// <summary>
  ///   Connection used by the channels.
  /// </summary>
  public ITftpConnection Connection { get; }
  
  /// <summary>
  ///   Raised after each transferred block with the accumulated progress.
  /// </summary>
  public event EventHandler<TftpProgress> OnProgress;
  
  
  /// <summary>
  ///   Reports bytes transferred in current block.
  /// </summary>
  /// <param name="bytesCount">Bytes count of the block.</param>
  public void Report(int bytesCount) {
   this._progress.Report(bytesCount);
   this.OnProgress?.Invoke(this, this._progress);
  }
  
  /// <summary>
  ///   Downloads file from device.
  /// </summary>
  /// <param name="remoteFilePath">File name in device file system.</param>
  /// <param name="localFilePath">Path of result file.</param>
  /// <returns>True iff operation succeeds, or exception from inner cause.</returns>
  public async Task<bool> DownloadAsync(string remoteFilePath, string localFilePath) {
   using (var channel = new TftpReadChannel(this, localFilePath)) {
    return await channel.Process(remoteFilePath);
   }
  }
  
  /// <summary>
  ///   Uploads file to device.
  /// </summary>
  /// <param name="remoteFilePath">File name in device file system.</param>
  /// <param name="localFilePath">Path of file to upload.</param>
  /// <returns>True iff operation succeeds, or exception from inner cause.</returns>
  public async Task<bool> UploadAsync(string remoteFilePath, string localFilePath) {
   using (var channel = new TftpWriteChannel(this, localFilePath)) {
    return await channel.Process(remoteFilePath);
   }
  }
  
  /// <summary>
  ///   Disposes of the connection.
  /// </summary>
  public void Dispose() {
   this.Connection.Dispose();
  }
  
  
  
  private readonly TftpProgress _progress = new TftpProgress();
 }
}
