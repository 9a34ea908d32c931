// Plain stand-in for Photon PUN classic 1.x's DisconnectCause.
public enum DisconnectCause
{
}
