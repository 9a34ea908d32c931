// Plain stand-in for Photon PUN classic 1.x's DisconnectCause.
// 回線が切れた時 (PhotonNetwork.LoseConnection) の理由だけ
public enum DisconnectCause
{
	DisconnectByClientTimeout = 1040,
}
