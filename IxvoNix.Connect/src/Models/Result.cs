/*
 * Result of one operation: a success flag, a RESPONSE_TYPE status, the frame, and Output and Input
 * strings.
 */
using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Models
{
    public class Result
    {
        public bool Success { get; set; }
        public RESPONSE_TYPE ResponseType { get; set; }
        public byte[] Frame { get; set; }
        public string Output { get; set; }
        public string Input { get; set; }
    }
}
