// Plain stand-in for Photon PUN classic 1.x's RoomOptions.
public class RoomOptions
{
	public bool isVisible { get; set; } = true;
	// 0 は人数制限なし
	public int maxPlayers { get; set; }
}
