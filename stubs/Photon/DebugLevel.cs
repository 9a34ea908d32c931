// Plain stand-in for Photon's DebugLevel (ExitGames.Client.Photon).
namespace ExitGames.Client.Photon
{
	public enum DebugLevel
	{
	}
}
