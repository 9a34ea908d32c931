/*
 * Holds the left and right x limits for camera movement.
 */
using UnityEngine;

/// <summary>
/// カメラ移動ボタン。移動できる範囲を持つ。
/// </summary>
public class MoveCamera : MonoBehaviour
{
	public float maxLeftX;
	public float maxRightX;
}
