/*
 * Hook called with a CPU general's object that leaves the object as it is.
 */
using UnityEngine;

public class AutoAttack
{
	// CPU武将を自動で戦わせる。UnitMover と攻撃は元から自動なので差し替える物は無い
	public static void changeAutoScript(GameObject obj) {
	}
}
