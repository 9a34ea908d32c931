/*
 * Resolves each shot in its first frame. On the master client it damages the target nearest the
 * bullet, credited to the unit that fired it.
 */
using UnityEngine;

/// <summary>
/// 弾。当たり判定は無いので、出た次のフレームに撃った側から見て一番近い敵へ当たって消える（ダメージはマスターのみ）。
/// tag は撃った側のもの。
/// </summary>
public class Bullet : MonoBehaviour
{
	public float aim;	//角度
	public float attack;	//攻撃力
	public string myHeisyu;	//撃った兵種
	public Transform parent;	//撃った部隊

	void Update() {
		if (PhotonNetwork.isMasterClient && parent != null) {
			UnitHP target = UnitHP.findTarget(gameObject, float.MaxValue);
			if (target != null) {
				target.damage(attack, parent.gameObject);
			}
		}
		// Runs on every client, including when no target was found or the shooter is gone, so no
		// bullet outlives its first Update.
		Destroy(gameObject);
	}
}
