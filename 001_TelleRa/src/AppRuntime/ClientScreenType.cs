/*
 * Byte-backed client screen codes; values 3 through 9 are unassigned.
 */
namespace TelleRa.AppRuntime
{
	public enum ClientScreenType:byte
	{
		LoginScreen=0,
		ServerManager=1,
		Menu=2,
		Projects=10,
		CurrentApp=11,
		RunningApps=12,
		Messenger=13,
		About=14,
		ClientLogs=15
	}
}
