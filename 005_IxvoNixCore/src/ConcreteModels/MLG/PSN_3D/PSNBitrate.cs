namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
	/// <summary>
	/// Numeric values are the raw codes stored in page 2 byte 1.
	/// </summary>
	public enum PSNBitrate
	{
		_50B = 0,
		_75B,
		_100B,
		_150B,
		_300B,
		_600B,
		_1200B,
		_2400B,
		_4800B,
		_9600B,
		_19200B,
		_38400B,
		_57600B,
		_115200B
	}
}
