/*
 * Configures a senpou effect object when Photon instantiates it. Slot 0 of the instantiation data
 * holds the senpou id, which picks one of three init methods; each reads its own fields from slot
 * 1 onward, finds the caster's PhotonView by id and hands off to DownEnemy, UpPlayer or
 * CreateSenpou.
 */
using UnityEngine;

public class GvGSenpouInstance : Photon.PunBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		if (this.photonView!=null && this.photonView.instantiationData!=null) {
			int ix = 0;
			int senpou = (int)this.photonView.instantiationData[ix++];
			Debug.Log("OnPhotonInstantiate: senpou = " + senpou);

			// Ids outside the listed groups, such as 16 and 17, fall through with no effect.
			switch(senpou) {
			case 1:	case 2:	case 3:
			case 4:	case 5:	case 6: case 7:
			case 14: case 15:
				initDownEnemy(senpou);
				break;
			case 8:	case 9:	case 10:
			case 11:	case 12:	case 13:
			case 18: case 19: case 20:
			case 21:
				initUpPlayer(senpou);
				break;
			case 22:	case 23: case 24:
				initCreate(senpou);
				break;
			}
		}
	}

	// 下方向の戦法の発動
	private void initDownEnemy(int senpouId) {
		// 戦法ID
		int ix = 1;
		// 戦法を発動した部将のビューのID
		int senpouBusyoViewId = (int)this.photonView.instantiationData[ix++];
		// 戦法の場所名
		string spName = (string)this.photonView.instantiationData[ix++];
		// Slots 1 to 4 must be int, string, int, int in that order; any other boxed type throws on
		// unboxing.
		int spType = (int)this.photonView.instantiationData[ix++];
		// 戦法の持続時間
		int spTime = (int)this.photonView.instantiationData[ix++];

		var senpouViewObj = GvGSceneRPC.FindPhotonView(senpouBusyoViewId);
		DownEnemy.doSenpouAfter (senpouViewObj, this.gameObject, senpouId, spName, spType, spTime);
	}

	private void initUpPlayer(int senpouId) {
		// 戦法ID
		int ix = 1;
		// 戦法を発動した部将のビューのID
		int senpouBusyoViewId = (int)this.photonView.instantiationData[ix++];
		// Slots 1 to 4 are int view id, int type, then two floats; an int boxed where a float is
		// expected throws on unboxing.
		int spType = (int)this.photonView.instantiationData[ix++];
		float spUp = (float)this.photonView.instantiationData[ix++];
		float spCooldown = (float)this.photonView.instantiationData[ix++];

		Debug.Log (string.Format ("initUpPlayer:senpouId:{0} viewId:{1}", senpouId, senpouBusyoViewId));
		var senpouViewObj = GvGSceneRPC.FindPhotonView(senpouBusyoViewId);
		UpPlayer.doSenpouAfter (senpouViewObj, this.gameObject, senpouId, spType, spUp, spCooldown);
	}

	private void initCreate(int senpouId) {
		// 戦法ID
		int ix = 1;
		// 戦法を発動した部将のビューのID
		int senpouBusyoViewId = (int)this.photonView.instantiationData[ix++];

		// Slot 2 is a single float and slot 3 a bool telling whether the local player cast the
		// senpou.
		float spXY = (float)this.photonView.instantiationData[ix++];

		// 戦法の発動者が自分かどうか
		bool isMine = (bool)this.photonView.instantiationData[ix++];

		Debug.Log (string.Format ("initCreate:senpouId:{0} viewId:{1}", senpouId, senpouBusyoViewId));
		var senpouViewObj = GvGSceneRPC.FindPhotonView(senpouBusyoViewId);
		CreateSenpou.doSenpouAfter(senpouViewObj, this.gameObject, senpouId, spXY, isMine);
	}
}
