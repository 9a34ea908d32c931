// Plain stand-in for Photon PUN classic 1.x (Photon.MonoBehaviour, Photon.PunBehaviour), written from the game's calls.

namespace Photon
{
	public class PunBehaviour : MonoBehaviour
	{
		// PhotonNetwork.Instantiate/InstantiateSceneObject が生成直後に呼ぶ
		public virtual void OnPhotonInstantiate(PhotonMessageInfo info)
		{
		}
	}
}
