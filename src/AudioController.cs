/*
 * Adds two AudioSource components to the given object and nothing else.
 */
using UnityEngine;

public class AudioController
{
	// 移動音・攻撃音の AudioSource を付ける（攻撃音は2つ目）
	public static void addComponentMoveAttack(GameObject obj, string heisyu) {
		obj.AddComponent<AudioSource>();
		obj.AddComponent<AudioSource>();
	}
}
