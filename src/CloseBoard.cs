/*
 * Closes a backdrop together with the single board placed right after it under the same parent.
 */
using UnityEngine;

/// <summary>
/// 背景 (TouchBack) に付け、押されたら背景とその上に出したボードを閉じる
/// </summary>
public class CloseBoard : MonoBehaviour
{
	public void onClick()
	{
		// ボードは背景のすぐ後に同じ親へ置かれている
		bool isNext = false;
		foreach (Transform sibling in transform.parent) {
			if (isNext) {
				Destroy(sibling.gameObject);
				break;
			}
			// The flag is true only right after the backdrop itself, so the loop deletes the next
			// sibling and stops; if the backdrop is last, only it goes.
			isNext = sibling == transform;
		}
		Destroy(gameObject);
	}
}
