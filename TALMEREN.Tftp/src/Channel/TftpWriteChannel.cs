namespace TALMEREN.Tftp.Channel {
 using System;
 using System.IO;
 using System.Linq;
 using System.Threading.Tasks;
 using TALMEREN.Tftp.Client;
 using TALMEREN.Tftp.Commands;
 using TALMEREN.Tftp.Commands.Enums;
 using TALMEREN.Tftp.Commands.Other;
 using TALMEREN.Tftp.Exceptions;
 
 
 /// <summary>
 ///   Reprsents Writing channel for file transfer.
 /// </summary>
 public class TftpWriteChannel : IDisposable {
  /// <summary>
  ///   Constructs Writing channel.
  /// </summary>
  /// <param name="client">TFTP client object.</param>
  /// <param name="inputFilePath">File path for file to be uploaded.</param>
  public TftpWriteChannel(TftpClient client, string inputFilePath) {
   // The client is disposed together with this channel.
   this._client         = client ?? throw new ArgumentNullException(nameof(client));
   // The input file is opened with ReadWrite and OpenOrCreate, so a missing path creates an empty
   // file and uploads nothing.
   this._internalReader = this.CreateInternalFileHandler(inputFilePath);
  }
  
  /// <summary>
  ///   Processes file transfer.
  /// </summary>
  /// <param name="fileName">File name to be written on device (used in device file stystem only).</param>
  /// <returns>True iff operation succeeds, or exception from inner cause.</returns>
  public async Task<bool> Process(string fileName) {
   if (this._disposed) {
    throw new InvalidOperationException("Object has been disposed");
   }
   if (this._internalReader == null) {
    throw new InvalidOperationException("No input file handler");
   }

   var writingInitFrame = WriteRequest.Create(fileName, TFTP_MODE.OCTET, this._options);
   // A null reply throws here already, so the later null check is never reached.
   var receivedFrame    = await this._client.Connection.ExchangeAsync(writingInitFrame) ?? throw new TftpException("Did not received data from device.");
   if (receivedFrame == null) {
    throw new TftpException("Writing initialization failed");
   }
   
   // ParseType throws ArgumentException for frames shorter than 2 bytes or with opcodes outside 1
   // to 5.
   var commandType    = TftpCommand.ParseType(receivedFrame);
   int  blockCounter  = 1;
   var  outputDataBuffer = new byte[DATA_LENGTH_IN_FRAME];
   while (true) {
    // The loop runs while replies are ACKs. It ends with success only when the file is exhausted,
    // and with a throw on an ERROR frame.
    if (commandType == TFTP_COMMAND_TYPE.ACK) {
     var readCount = await this._internalReader.ReadAsync(outputDataBuffer, 0, outputDataBuffer.Length);
     // The transfer ends after a block shorter than 512 bytes; a file whose length is a multiple
     // of 512 (or empty) ends with an empty block.
     if (readCount == 0 && this._lastReadCount < DATA_LENGTH_IN_FRAME) {
      return true;
     }
     this._lastReadCount = readCount;
     this._client.Report(readCount);
     
     // The block number starts at 1, and Data.Create throws once it passes 65535, so uploads are
     // limited to 65535 blocks of 512 bytes.
     var dataFrame = Data.Create(blockCounter++, outputDataBuffer, readCount);
     
     receivedFrame = await this._client.Connection.ExchangeAsync(dataFrame);
     // A null reply makes ParseType throw a NullReferenceException here.
     commandType   = TftpCommand.ParseType(receivedFrame);
     continue;
    } else if (commandType == TFTP_COMMAND_TYPE.ERROR) {
     break;
    }
   }
   
   // Error.Parse requires the frame to end in a zero byte, or it throws an ArgumentException
   // instead.
   var error = Error.Parse(receivedFrame);
   throw new TftpException(error.ErrorMsg);
  }
  
  /// <summary>
  ///   Disposes of object.
  /// </summary>
  public void Dispose() {
   // Disposing the channel also disposes the shared client.
   if (this._client != null) {
    this._client.Dispose();
   }
   if (this._internalReader != null) {
    this._internalReader.Dispose();
    this._disposed = true;
   }
  }
  
  
  
  private FileStream CreateInternalFileHandler(string filePath) {
   try {
    // FileShare.None keeps other handles off the file during the transfer.
    return File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
   } catch (Exception e) {
    throw new TftpException("Could not create handle to input file", e);
   }
  }
  
  
  
  private const int STANDARD_TFTP_FRAME_LENGTH = 516;
  private const int DATA_LENGTH_IN_FRAME = 512;
  
  /// <summary>
  /// The options are appended to the write request. The block size of 512 matches
  /// DATA_LENGTH_IN_FRAME.
  /// </summary>
  private readonly TftpOption[]    _options    = {
   new TftpOption("blksize", "512"),
   new TftpOption("timeout", "5"),
   new TftpOption("tsize", "0")
  };
  private readonly FileStream      _internalReader;
  private readonly TftpClient      _client;
  private          bool            _disposed;
  private          int             _lastReadCount = DATA_LENGTH_IN_FRAME;
 }
}
