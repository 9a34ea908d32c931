using UnityEngine;

/// <summary>
/// 合戦画面のダイアログを閉じる (背景に付け、deleteObj のダイアログと背景を消す)
/// </summary>
public class GvGCloseOneBoard : MonoBehaviour
{
	public GameObject deleteObj;

	public void OnClick()
	{
		Destroy(deleteObj);
		Destroy(gameObject);
	}
}
