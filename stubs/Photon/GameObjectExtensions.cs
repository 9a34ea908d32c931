// Plain stand-in for Photon PUN classic 1.x's GameObjectExtensions (GetPhotonView).
using UnityEngine;

public static class GameObjectExtensions
{
	public static PhotonView GetPhotonView(this GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}
}
