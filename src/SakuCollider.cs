/*
 * On start, the master client damages every living unit of the opposing side within range by
 * sakuEffect; every client then destroys the object.
 */
using UnityEngine;

/// <summary>
/// 当たった部隊に効く策（短筒・連発銃・火矢）。当たり判定は無いので、出た所から range 以内の相手側の部隊に
/// マスターが sakuEffect で攻撃し、消える。
/// </summary>
public class SakuCollider : MonoBehaviour
{
	public int sakuId;
	public int sakuEffect;
	public bool isMineInGvG;	//自分が使った策か
	public bool isGvGAttack;	//攻撃側の策か
	public float range = 5f;	//当たる距離

	void Start() {
		if (PhotonNetwork.isMasterClient) {
			foreach (UnitHP hp in FindObjectsOfType<UnitHP>()) {
				// With isGvGAttack true, EnemyHP units are hit; with it false, the other units are
				// hit.
				if ((hp is EnemyHP) == isGvGAttack && hp.life > 0f && Vector3.Distance(transform.position, hp.transform.position) <= range) {
					hp.damage(sakuEffect, gameObject);
				}
			}
		}
		Destroy(gameObject);
	}
}
