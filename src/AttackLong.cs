/*
 * hit works out which side the target is on and the aim angle in degrees, spawns the bullet here
 * through Fire, then sends the same side, position, rotation and angle through the fireBullet RPC
 * to the other clients. Every copy of the bullet is therefore built from identical values.
 */
using UnityEngine;

/// <summary>
/// 鉄砲・弓の遠距離攻撃。戦闘中、マスターが攻撃間隔ごとに届く距離の一番近い敵へ撃ち、
/// 他のクライアントには fireBullet で同じ弾を出させる。ダメージは弾が与える。
/// </summary>
public class AttackLong : UnitAttack
{
	public float childAttack;	//兵一人分の攻撃力
	public GameObject bullet;	//弾

	public AttackLong() {
		coolTime = 3.0f;
		DisTarget = 30.0f;
	}

	protected override void hit(UnitHP target) {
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
		// Damage grows with the soldiers still standing, e.g. attack 10, childAttack 2 and
		// childQty 5 give 20.
		bul.attack = attack + childAttack * GetComponent<UnitHP>().childQty;
		bul.tag = tag;
		bul.myHeisyu = GetComponent<Heisyu>().heisyu;
		bul.parent = transform;
		bul.aim = aim;
	}
}
