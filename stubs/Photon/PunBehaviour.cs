// Plain stand-in for Photon PUN classic 1.x's Photon.PunBehaviour.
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
