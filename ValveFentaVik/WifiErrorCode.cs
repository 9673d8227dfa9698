/*
 * Wi-Fi operation error codes; WifiResponse.Success is true only for None (0).
 */
namespace ValveFentaVik
{
	public enum WifiErrorCode
	{
		None = 0,
		WifiIsDisabled = 1,
		UnableToStartScan = 2,
		UnableToDisconnect = 3,
		UnableToEnableNetwork = 4,
		UnableToReconnect = 5,
		NotConnected = 6,
		UnableToRemoveNetwork = 7,
		HasNoPermission = 8,
		UnhandledException = 999
	}
}
