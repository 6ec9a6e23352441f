namespace TALMEREN.Tftp.Commands.Other {
 /// <summary>
 ///   Represents TFTP option.
 /// </summary>
 public class TftpOption {
  /// <summary>
  ///   Constructs new object.
  /// </summary>  
  /// <param name="name">Option name.</param>
  /// <param name="value">Option value.</param>
  public TftpOption(string name, string value) {
   // Name and value are written as ASCII strings in the request frame, each followed by a zero
   // byte.
   this.Name  = name;
   this.Value = value;
  }
  
  /// <summary>
  ///   Option name.
  /// </summary>
  public string Name {
   get;
  }
  
  /// <summary>
  ///   Option value.
  /// </summary>
  public string Value {
   get;
  }
 }
}
