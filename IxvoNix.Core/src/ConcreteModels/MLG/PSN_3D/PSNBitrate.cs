/*
 * Defines bitrate codes in two groups: a sequential run from 0 to 13, and explicit byte codes
 * whose Description gives the rate as text.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
	/// <summary>
	/// Numeric values are the raw codes stored in page 2 byte 1.
	/// </summary>
	public enum PSNBitrate
	{
		/// <summary>
		/// Later members count up by one, so _115200B equals 13.
		/// </summary>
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
		_115200B,
		[Description("1200")]
		B1200 = 0x40,
		[Description("2400")]
		B2400 = 0xA0,
		[Description("4800")]
		B4800 = 0xD0,
		[Description("9600")]
		B9600 = 0xE8,
		[Description("14400")]
		B14400 = 0xF0,
		[Description("19200")]
		B19200 = 0xF4,
		[Description("38400")]
		B38400 = 0xFA,
		[Description("57600")]
		B57600 = 0xFC,
		[Description("115200")]
		B115200 = 0xFE,
		[Description("230400")]
		B230400 = 0xFF
	}
}
