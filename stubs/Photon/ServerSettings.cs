// Plain stand-in for Photon PUN classic 1.x's ServerSettings (the chat AppID).
public class ServerSettings
{
	public string ChatAppID;
}
