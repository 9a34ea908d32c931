/*
 * Moves a tactic's effect object onto the position of the general who triggered it.
 */
using UnityEngine;

/// <summary>
/// 敵を下げる戦法の効果。
/// </summary>
public class DownEnemy
{
	// 効果を発動した武将の所に出す
	public static void doSenpouAfter(GameObject senpouBusyo, GameObject senpouObj, int senpouId, string spName, int spType, int spTime) {
		senpouObj.transform.position = senpouBusyo.transform.position;
	}
}
