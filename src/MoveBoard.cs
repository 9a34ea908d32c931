/*
 * Once runFlg is set, slides this door outward, to the left only for the object named Left, and
 * destroys the parent panel after MOVE_SEC.
 */
using UnityEngine;

/// <summary>
/// 待機パネル (WaitPanelMain) の左右の扉。runFlg が立つと外へ開き、開き切ったらパネルを消す
/// </summary>
public class MoveBoard : MonoBehaviour
{
	private const float MOVE_SEC = 0.5f;
	private const float MOVE_DISTANCE = 800.0f;

	public bool runFlg = false;

	private float time = 0;

	void Update()
	{
		if (!runFlg) {
			return;
		}
		float direction = (name == "Left") ? -1.0f : 1.0f;
		time += Time.deltaTime;
		Vector3 pos = transform.localPosition;
		// The speed is 800 / 0.5 = 1600 units per second, so each door travels about 800 units.
		pos.x += direction * MOVE_DISTANCE * Time.deltaTime / MOVE_SEC;
		transform.localPosition = pos;
		if (time >= MOVE_SEC) {
			Destroy(transform.parent.gameObject);
		}
	}
}
