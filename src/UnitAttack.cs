/*
 * Attack loop: on the master client, during the busyo movement phase, it counts down a cooldown
 * and hits the nearest enemy in range. Subclasses can change the hit by overriding it.
 */
using UnityEngine;

/// <summary>
/// 兵の攻撃の共通部分。戦闘中、マスターが攻撃間隔ごとに届く距離の一番近い敵を狙う。
/// </summary>
public abstract class UnitAttack : Photon.MonoBehaviour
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
			// The cooldown restarts only on a hit, so with no target it stays expired and fires as
			// soon as an enemy comes in range.
			fireCoolTime = coolTime;
			hit(target);
		}
	}

	// 狙った敵への攻撃 (近接: すぐダメージを与える)
	protected virtual void hit(UnitHP target) {
		target.damage(attack, gameObject);
	}
}
