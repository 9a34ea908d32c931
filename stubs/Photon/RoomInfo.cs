// Plain stand-in for Photon PUN classic 1.x's RoomInfo: a room of the lobby's list.
public class RoomInfo
{
	public string Name { get; internal set; }
}
