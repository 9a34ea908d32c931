/*
 * Turns a unit won over by betrayal into a unit of the other side through SakuMaker.setupUnit, and
 * removes one soldier from the target unit.
 */
using UnityEngine;

/// <summary>
/// 籠絡の戦法：兵を寝返らせる。
/// </summary>
public class SenpouBetray
{
	// 寝返った兵を防衛側の部隊にする
	public static void betrayEnemyAfter(GameObject obj, string busyoId, string daimyoId, Vector2 speed, float life, float dfc, float atk, float atkAdd) {
		betrayAfter(obj, false, busyoId, speed, life, dfc, atk + atkAdd);
	}

	// 寝返った兵を攻撃側の部隊にする
	public static void betrayPlayerAfter(GameObject obj, string busyoId, string daimyoId, Vector2 speed, float life, float dfc, float atk, float atkAdd) {
		betrayAfter(obj, true, busyoId, speed, life, dfc, atk + atkAdd);
	}

	static void betrayAfter(GameObject obj, bool isPlayer, string busyoId, Vector2 speed, float life, float dfc, float atk) {
		string heisyu = new BusyoInfoGet().getHeisyu(int.Parse(busyoId));
		// The troop type comes from the busyo's master data, and attack already includes atkAdd.
		// Speed is the absolute x component, so -3 becomes 3.
		SakuMaker.setupUnit(obj, isPlayer, heisyu, life, atk, dfc, speed.x < 0f ? -speed.x : speed.x);
	}

	// 寝返った分、兵を一人減らす
	public static void reduceQtyEnemy(GameObject senpouObj, Transform target) {
		target.GetComponent<EnemyHP>().reduceQty();
	}

	public static void reduceQtyPlayer(GameObject senpouObj, Transform target) {
		target.GetComponent<PlayerHP>().reduceQty();
	}
}
