// Plain stand-in for Photon Chat's ChatState (c. 2017; ExitGames.Client.Photon.Chat).
namespace ExitGames.Client.Photon.Chat
{
	// この代替は状態の変化を知らせない
	public enum ChatState
	{
	}
}
