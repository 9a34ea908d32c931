using UnityEngine;

/// <summary>
/// 防衛側の近接攻撃。戦闘中、マスターが攻撃間隔ごとに届く距離の一番近い敵へダメージを与える。
/// </summary>
public class EnemyAttack : MonoBehaviour
{
	public float attack;	//攻撃力
	public float coolTime = 1.0f;	//攻撃間隔
	public float DisTarget = 3.0f;	//攻撃が届く距離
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
		if (target != null) {
			fireCoolTime = coolTime;
			target.damage(attack, gameObject);
		}
	}
}
