// Plain stand-in for Photon PUN classic 1.x's TypedLobby.
public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}
