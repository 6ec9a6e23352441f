/*
 * Protocol choice: PSN3D_MLG stores IEC_870_5_103 as bit 0 set.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
	public enum PSNProtocol
	{
		IEC_870_5_101,
		IEC_870_5_103
	}
}
