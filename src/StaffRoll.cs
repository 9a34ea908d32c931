/*
 * Clicking shows the confetti particles; after STAFF_ROLL_SEC the particles, the backdrop and the
 * popup are destroyed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 天下統一画面 (掛け軸) のボタン。押すと紙吹雪を出し、スタッフロールの時間の後に画面を閉じる
/// </summary>
public class StaffRoll : MonoBehaviour
{
	private const float STAFF_ROLL_SEC = 10.0f;

	public GameObject backObj;
	public GameObject panel;
	public GameObject particleObj;
	public GameObject popObj;

	public void OnClick()
	{
		particleObj.SetActive(true);
		StartCoroutine(close());
	}

	private IEnumerator close()
	{
		// The coroutine runs on this component, so it stops if this object is destroyed first.
		yield return new WaitForSeconds(STAFF_ROLL_SEC);
		Destroy(particleObj);
		Destroy(backObj);
		Destroy(popObj);
	}
}
