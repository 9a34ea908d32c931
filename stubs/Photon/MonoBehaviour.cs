// Plain stand-in for Photon PUN classic 1.x's Photon.MonoBehaviour (photonView).
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
