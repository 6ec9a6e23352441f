namespace IxvoNix.Connect.Enums
{
    /// <summary>
    /// Represents possible communication with device, status codes.
    /// </summary>
    public enum RESPONSE_TYPE
    {
        /// <summary>
        /// Lack of reponse from slave device
        /// </summary>
        NO_RESPONSE = 0x00,
        /// <summary>
        /// Status values 0 to 3 match ResponseType in the service models; ERROR_NO_DATA (4) has no
        /// counterpart there.
        /// </summary>
        ERROR_RETRY = 0x01,
        ERROR_DROP = 0x02,
        RESPONSE_VALID = 0x03,
        ERROR_NO_DATA = 0x04,
        /// <summary>
        /// A raw read without a protocol got nothing to judge.
        /// </summary>
        UNKNOWN = 0x05,
    };
}
