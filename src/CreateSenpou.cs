/*
 * Moves a tactic's created object onto the position of the general who triggered it.
 */
using UnityEngine;

/// <summary>
/// 物を作る戦法の効果。
/// </summary>
public class CreateSenpou
{
	// 効果を発動した武将の所に出す
	public static void doSenpouAfter(GameObject senpouBusyo, GameObject senpouObj, int senpouId, float spXY, bool isMine) {
		senpouObj.transform.position = senpouBusyo.transform.position;
	}
}
