namespace TALMEREN.Tftp.Commands.Enums {
 /// <summary>
 /// Represents type of operation used in TFTP frame.
 /// </summary>
 public enum TFTP_COMMAND_TYPE {
  /// <summary>
  /// The values match the TFTP opcodes, so an opcode can be cast straight to this enum.
  /// </summary>
  INVALID = 0,   // 0
  RRQ,           // 1
  WRQ,           // 2
  DATA,          // 3
  ACK,           // 4
  ERROR          // 5
 }
}
