// Plain stand-in for Photon PUN classic 1.x's PhotonTargets.
public enum PhotonTargets
{
	All,
	Others,
	MasterClient
}
