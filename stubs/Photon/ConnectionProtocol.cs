// Plain stand-in for Photon's ConnectionProtocol (ExitGames.Client.Photon).
namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol
	{
		Udp
	}
}
