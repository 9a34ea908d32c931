using UnityEngine;

/// <summary>
/// 鉄砲・弓の遠距離攻撃。戦闘中、マスターが攻撃間隔ごとに届く距離の一番近い敵へ撃ち、
/// 他のクライアントには fireBullet で同じ弾を出させる。ダメージは弾が与える。
/// </summary>
public class AttackLong : Photon.MonoBehaviour
{
	public float attack;	//攻撃力
	public float childAttack;	//兵一人分の攻撃力
	public GameObject bullet;	//弾
	public float coolTime = 3.0f;	//攻撃間隔
	public float DisTarget = 30.0f;	//攻撃が届く距離
	private float fireCoolTime;
	private GvGTimer gvgTimer;

	void Start() {
		gvgTimer = GvGTimer.getInstance();
	}

	void Update() {
		if (!PhotonNetwork.isMasterClient || !gvgTimer.isMovableBusyoPhase()) {
			return;
		}
		fireCoolTime -= Time.deltaTime;
		if (fireCoolTime > 0f) {
			return;
		}
		UnitHP target = UnitHP.findTarget(gameObject, DisTarget);
		if (target == null) {
			return;
		}
		fireCoolTime = coolTime;
		Vector3 pos = transform.position;
		Vector3 to = target.transform.position;
		bool leftFlag = to.x < pos.x;
		float aim = Mathf.Atan2(to.y - pos.y, to.x - pos.x) * Mathf.Rad2Deg;
		Fire(leftFlag, pos, transform.rotation, aim);
		GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.fireBullet, PhotonTargets.Others, photonView.viewID, leftFlag, pos, transform.rotation, aim);
	}

	// 弾を出す（兵の分も乗せる）
	public void Fire(bool leftFlag, Vector3 position, Quaternion rotation, float aim) {
		GameObject obj = Instantiate(bullet, position, rotation);
		Bullet bul = obj.GetComponent<Bullet>();
		bul.attack = attack + childAttack * GetComponent<UnitHP>().childQty;
		bul.tag = tag;
		bul.myHeisyu = GetComponent<Heisyu>().heisyu;
		bul.parent = transform;
		bul.aim = aim;
	}
}
