/*
 * Names the two gateway kinds, ACTSDKGateway and GMSDKGateway.
 */
namespace Norreren.PELTERIA.DBManager
{
	public enum DBGatewayType
	{
		ACTSDKGateway,
		GMSDKGateway
	}
}
