namespace TALMEREN.Tftp.Channel {
 using System;
 using System.IO;
 using System.Threading.Tasks;
 using TALMEREN.Tftp.Client;
 using TALMEREN.Tftp.Commands;
 using TALMEREN.Tftp.Commands.Enums;
 using TALMEREN.Tftp.Commands.Other;
 using TALMEREN.Tftp.Exceptions;
 
 
 /// <summary>
 ///   Reprsents Reading channel for file transfer.
 /// </summary>
 public class TftpReadChannel : IDisposable {
  /// <summary>
  ///   Constructs Reading channel.
  /// </summary>
  /// <param name="client">TFTP client object.</param>
  /// <param name="resultFilePath">File path for file to be downloaded.</param>
  public TftpReadChannel(TftpClient client, string resultFilePath) {
   this._client         = client ?? throw new ArgumentNullException(nameof(client));
   // Create truncates an existing file, so no old bytes remain past the new length.
   this._internalWriter = this.CreateInternalFileHandler(resultFilePath);
  }

  /// <summary>
  ///   Processes file transfer.
  /// </summary>
  /// <param name="fileName">File name to read from device (used in device file stystem only).</param>
  /// <returns>True iff operation succeeds, or exception from inner cause.</returns>
  public async Task<bool> Process(string fileName) {
   if (this._disposed) {
    throw new InvalidOperationException("Object has been disposed");
   }
   if (this._internalWriter == null) {
    throw new InvalidOperationException("No result file handler");
   }
   var writingInitFrame = ReadRequest.Create(fileName, TFTP_MODE.OCTET, this._options);

   // A null reply throws here, so the following null check never fires.
   var received = await this._client.Connection.ExchangeAsync(writingInitFrame) 
                  ?? throw new TftpException("Did not received data from device.");
   if (received == null) {
    throw new TftpException("Reading initialization failed");
   }
   
   var commandType = TftpCommand.ParseType(received);
   while (true) {
    if (commandType == TFTP_COMMAND_TYPE.DATA) { // Received data frame, write content, send ack
     var recievedData = Data.Parse(received);
     // Blocks must arrive strictly in order starting at 1. A repeated block is acknowledged again.
     if (recievedData.BlockNumber > 0 && recievedData.BlockNumber == this._previousBlockNumber) {
      received = await this._client.Connection.ExchangeAsync(Acknowledgment.Create(recievedData.BlockNumber));
      if (received == null) {
       throw new TftpException("Did not receive data");
      }
      commandType = TftpCommand.ParseType(received);
      continue;
     }
     if (recievedData.BlockNumber != this._previousBlockNumber+1) {
      throw new TftpException("Invalid block number.");
     }
     // The data is written before the ACK, so the file holds everything that was acknowledged.
     await this._internalWriter.WriteAsync(recievedData.Bytes, 0, recievedData.Bytes.Length);
     this._client.Report(recievedData.Bytes.Length);
     var ackFrame = Acknowledgment.Create(recievedData.BlockNumber);
     // A frame shorter than 516 bytes (4 header bytes plus 512 data bytes) is the last block. Its
     // ACK's reply is ignored.
     if (received.Length < STANDARD_TFTP_FRAME_LENGTH) {
      await this._client.Connection.ExchangeAsync(ackFrame);
      return true;
     } 
     // Updated only after the last block check, because the last block ends the transfer anyway.
     this._previousBlockNumber = recievedData.BlockNumber;
     this._previousDataCount   = recievedData.Bytes.Length;
     received = await this._client.Connection.ExchangeAsync(ackFrame);
     if (received == null) {
      throw new TftpException("Did not receive data");
     }
     // Any reply other than DATA or ERROR ends the transfer with an exception.
     commandType = TftpCommand.ParseType(received);
    } else if (commandType == TFTP_COMMAND_TYPE.ERROR) { // Transfer finished with error
     break;
    } else {
     throw new TftpException("Unexpected reply from device.");
    }
   }
   
   var error = Error.Parse(received);
   throw new TftpException(error.ErrorMsg);
  }
  
  /// <summary>
  ///   Disposes of the object.
  /// </summary>
  public void Dispose() {
   if (this._internalWriter != null) {
    this._internalWriter.Dispose();
    this._disposed = true;
   }
  }
  
  
  
  private FileStream CreateInternalFileHandler(string filePath) {
   try {
    // The file handle is owned by this channel and released in Dispose.
    return File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
   } catch (Exception e) {
    throw new TftpException("Could not create handle to result file", e);
   }
  }
  
  
  
  private const int STANDARD_TFTP_FRAME_LENGTH = 516;
  
  /// <summary>
  /// Same options as the write channel, so the negotiated block size stays 512 and matches the 516
  /// byte frame length.
  /// </summary>
  private readonly TftpOption[]    _options    = {
   new TftpOption("blksize", "512"),
   new TftpOption("timeout", "5"),
   new TftpOption("tsize", "0")
  };
  
  private readonly TftpClient      _client;
  private readonly FileStream      _internalWriter;
  private          int             _previousBlockNumber = 0;
  private          int             _previousDataCount   = 0;
  private          bool            _disposed            = false;
 }
}
