// Plain stand-in for Photon PUN classic 1.x's PhotonPlayer, written from the game's calls.
public class PhotonPlayer
{
	internal PhotonPlayer() { }

	// 部屋の中での番号 (部屋の外では -1)
	public int ID { get; internal set; } = -1;
	public string NickName { get; set; } = "";
	public string name { get { return NickName; } set { NickName = value; } }
}
