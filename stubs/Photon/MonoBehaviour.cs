// Plain stand-in for Photon PUN classic 1.x (Photon.MonoBehaviour, Photon.PunBehaviour), written from the game's calls.

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
