/*
 * Defender-side HP that ties UnitHP's melee attack value to the EnemyAttack on the same object and
 * exposes the life sync calls.
 */
using UnityEngine;

/// <summary>
/// 防衛側（Enemy）の部隊、城、砦のHP。
/// </summary>
public class EnemyHP : UnitHP
{
	protected override float MeleeAttack {
		get {
			EnemyAttack attack = GetComponent<EnemyAttack>();
			// With no EnemyAttack attached, the value reads as 0 and writes are dropped.
			return attack != null ? attack.attack : 0f;
		}
		set {
			EnemyAttack attack = GetComponent<EnemyAttack>();
			if (attack != null) {
				attack.attack = value;
			}
		}
	}

	public void notifyLifeEnemy(float life) {
		notifyLife(life);
	}

	public void requestSyncLifeEnemy(int playerId) {
		requestSyncLife(playerId);
	}

	// 防衛側の総大将の討死
	public static void deadTaisyo() {
		// Names the clan of the daimyo under attack, as stored in the GvG data store.
		Message.MakeKassenMessageTouchable(string.Format("{0}の総大将、討死", Daimyo.getClanName(GvGDataStore.getInstance().KassenTargetDaimyoId)));
	}
}
