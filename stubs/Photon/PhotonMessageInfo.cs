// Plain stand-in for Photon PUN classic 1.x's PhotonMessageInfo.
public struct PhotonMessageInfo
{
}
