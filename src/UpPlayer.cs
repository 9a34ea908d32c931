/*
 * This stateless helper has one method, which moves the effect object by copying the general's
 * full transform position onto it, z included.
 */
using UnityEngine;

/// <summary>
/// 味方を上げる戦法の効果。
/// </summary>
public class UpPlayer
{
	// 効果を発動した武将の所に出す
	public static void doSenpouAfter(GameObject senpouBusyo, GameObject senpouObj, int senpouId, int spType, float spUp, float spCooldown) {
		senpouObj.transform.position = senpouBusyo.transform.position;
	}
}
