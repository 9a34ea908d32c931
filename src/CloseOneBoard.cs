using UnityEngine;

/// <summary>
/// ボード1枚を閉じる (背景などに付け、押されたら deleteObj と自分のオブジェクトを消す)
/// </summary>
public class CloseOneBoard : MonoBehaviour
{
	/// <summary>
	/// 閉じた時 (キャンセル扱い) に呼ぶ
	/// </summary>
	public delegate void CallbackCancel();

	public GameObject deleteObj;
	public bool noLayerChangeFlg = false; // true なら Canvas の表示順を戻さない
	public CallbackCancel callback;

	public void OnClick()
	{
		Destroy(deleteObj);
		Destroy(gameObject);

		// ボードを出す時に上げた Canvas の表示順を戻す
		if (!noLayerChangeFlg) {
			GameObject.Find("Canvas").GetComponent<Canvas>().sortingOrder = 0;
		}
		if (callback != null) {
			callback();
		}
	}
}
