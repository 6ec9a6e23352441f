namespace TALMEREN.Tftp.Commands.Enums {
 /// <summary>
 ///   Represents TFTP transfer mode, can be NETASCII, OCTET or MAIL.
 /// </summary>
 public enum TFTP_MODE {
  /// <summary>
  /// Enum names are lowercased and put on the wire as the mode string.
  /// </summary>
  NETASCII,   // 0
  OCTET,      // 1
  MAIL        // 2
 }
}
