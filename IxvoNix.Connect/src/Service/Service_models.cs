/*
 * Protobuf enums that mirror those in IxvoNix.Connect.Enums with the same numbers where both
 * define a value, so the two sets can be converted by number. OriginalNameAttribute records each
 * value's name as it appears in the protobuf definition.
 */
namespace IxvoNix.Connect.Service
{
    /// <summary>
    /// Same numbers as MEDIUM_TYPE: serial 0, Ethernet 1, virtual serial 2.
    /// </summary>
    public enum MediumType {
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("SerialPort")] SerialPort = 0,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("EmSerialPort")] EmSerialPort = 2,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Ethernet")] Ethernet = 1,
  }

 
  /// <summary>
  /// Same numbers as PROTOCOL_TYPE, including ModbusRtu 3 and Iec103 2.
  /// </summary>
  public enum ProtocolType {
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Talmeren")] Talmeren = 0,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("ModbusTcp")] ModbusTcp = 1,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("ModbusRtu")] ModbusRtu = 3,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Iec103")] Iec103 = 2,
  }

  /// <summary>
  /// Matches PRIORITY's implicit numbering, MEDIUM 0, LOW 1 and HIGH 2, so Medium is the protobuf
  /// zero default.
  /// </summary>
  public enum Priority {
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Medium")] Medium = 0,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Low")] Low = 1,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("High")] High = 2,
  }

  /// <summary>
  /// Matches PARITY: No 0, Odd 1, Even 2.
  /// </summary>
  public enum Parity {
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("No")] No = 0,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Even")] Even = 2,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Odd")] Odd = 1,
  }

  /// <summary>
  /// None (0) has no STOP_BITS counterpart. One and Two equal ONE and TWO.
  /// </summary>
  public enum StopBits {
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("None")] None = 0,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("One")] One = 1,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("Two")] Two = 2,
  }

  /// <summary>
  /// Covers RESPONSE_TYPE 0 to 3 only. ERROR_NO_DATA (4) and UNKNOWN (5) have no member here, so
  /// converting them by number gives unnamed values.
  /// </summary>
  public enum ResponseType {
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("NoResponse")] NoResponse = 0,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("ErrorRetry")] ErrorRetry = 1,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("ErrorDrop")] ErrorDrop = 2,
    [global::Google.Protobuf.Reflection.OriginalNameAttribute("ResponseValid")] ResponseValid = 3,
  }

}
