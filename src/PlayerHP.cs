/*
 * HP of an attacker-side unit: ties the melee attack to PlayerAttack, exposes the protected
 * life-sync methods, and shows kill and commander-death messages.
 */
using UnityEngine;

/// <summary>
/// 攻撃側（Player）の部隊のHP。
/// </summary>
public class PlayerHP : UnitHP
{
	protected override float MeleeAttack {
		get {
			PlayerAttack attack = GetComponent<PlayerAttack>();
			// SakuMaker.setupUnit removes PlayerAttack from ranged units, so they report 0 here
			// and writes to them are dropped.
			return attack != null ? attack.attack : 0f;
		}
		set {
			PlayerAttack attack = GetComponent<PlayerAttack>();
			if (attack != null) {
				attack.attack = value;
			}
		}
	}

	public void notifyLifePlayer(float life) {
		notifyLife(life);
	}

	public void requestSyncLifePlayer(int playerId) {
		requestSyncLife(playerId);
	}

	// 攻撃側の総大将の討死
	public static void deadTaisyoForGvG(int daimyoId) {
		Message.MakeKassenMessageTouchable(string.Format("{0}の総大将、討死", Daimyo.getClanName(daimyoId)));
	}

	// 自分の武将（兵）が討ち取った時だけ勲功を出す
	public static void popupGvGKunkou(int kokudaka, string deadName, GameObject attacker) {
		GvGPlayer player = GvGGameScene.getGvGPlayerFromAttackerObject(attacker);
		// The attacker object is mapped to its GvG player; units with no player show nothing.
		if (player != null && player.UserId == GvGDataStore.getInstance().MyGvGPlayer.UserId) {
			Message.MakeKassenMessageTouchable(string.Format("{0}を討ち取った 勲功+{1}", deadName, kokudaka));
		}
	}
}
