namespace TALMEREN.Tftp.Connection {
 using System;
 using System.Net;
 using System.Net.Sockets;
 using System.Threading;
 using System.Threading.Tasks;
 using TALMEREN.Tftp.Connection.Interfaces;
 
 
 /// <summary>
 ///   Implementation of ITftpConnection object that provides UDP connection.
 /// </summary>
 public class UdpTftpConnection : ITftpConnection, IDisposable {
  /// <summary>
  ///   Constructs new object.
  /// </summary>
  /// <param name="targetAddress">Target adress of host.</param>
  /// <param name="port">TFTP port.</param>
  public UdpTftpConnection(IPAddress targetAddress, int port = 69) {
   // The receive timeout is set before Connect so that synchronous receives on the socket are
   // bounded as well.
   this._client                = new UdpClient();
   this._client.Client.ReceiveTimeout = UDP_TIMEOUT;
   // Connect on UDP only fixes the default remote endpoint; no packet is sent, so the Connected
   // check cannot prove that the host answers.
   this._client.Connect(targetAddress, port);
   if (_client.Client.Connected == false) {
    throw new InvalidOperationException($"Failed to connect to remote host on {targetAddress}:{port}.");    
   }
  }
  
  
  
  /// <summary>
  ///   Closes opened connection and disposes of the object.
  /// </summary>
  public void Dispose() {
   // Close and Dispose both release the socket, so calling them in this order leaves no open
   // handle.
   this._client.Close();
   this._client.Dispose();
  }
  
  
  /// <summary>
  /// Writes byte array into open interface and reads response data to
  /// return them as result.
  /// </summary>
  /// <param name="frame">Bytes to write into interface (usually network.)</param>
  /// <returns>Received data.</returns>
  public async Task<byte[]> ExchangeAsync(byte[] frame) {
   try {
    // Each wait gets its own token source so the pending delay can be cancelled once the other
    // task finishes.
    if (this._pendingRead != null && this._pendingRead.IsCompleted) {
     this._pendingRead = null;
    }
    var cancelSource = new CancellationTokenSource();
    var delayTask    = Task.Delay(UDP_TIMEOUT, cancelSource.Token);
    var writeTask    = this._client.SendAsync(frame, frame.Length);
    // WhenAny does not throw on timeout. If the send has not finished, reading writeTask.Result
    // blocks until it does.
    await Task.WhenAny(delayTask, writeTask);
    cancelSource.Cancel();

    // A null return signals failure to callers instead of an exception.
    if (writeTask.Result != frame.Length) { // Couldn't write all bytes
     return null;
    }
    cancelSource = new CancellationTokenSource();
    delayTask    = Task.Delay(UDP_TIMEOUT, cancelSource.Token);
    var readTask = this._pendingRead ?? this._client.ReceiveAsync();
    this._pendingRead = null;
    await Task.WhenAny(delayTask, readTask);
    // On timeout the receive is kept pending and is reused by the next exchange.
    if (readTask.IsCompleted == false) {
     this._pendingRead = readTask;
     return null;
    }

    return readTask.Result.Buffer;
   } catch {
    return null;
   }
  }


  
  
  /// <summary>
  /// The timeout is in milliseconds and is used both for the socket receive timeout and for each
  /// wait.
  /// </summary>
  private const int             UDP_TIMEOUT = 2000;
  private readonly UdpClient    _client;
  private Task<UdpReceiveResult> _pendingRead;
 }
}
