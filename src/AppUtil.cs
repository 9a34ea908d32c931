/*
 * Shared helpers for the game: the language id and comma-separated item counts go through the
 * PreviewLabs prefs, the scene checks compare the active scene's name, and the rest wrap Unity
 * calls for icons, taps, destroying and log text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アプリ共通の便利関数
/// </summary>
public static class AppUtil
{
	/// <summary>
	/// 言語 (値は langId)
	/// </summary>
	public enum Language
	{
		Japanese = 1,
		EnglishSimple = 2,
		SimpleChinese = 3,
	}

	public static int getLangId()
	{
		// The value is compared against the Language numbers above.
		return PreviewLabs.PlayerPrefs.GetInt(Consts.KEY_LANGID);
	}

	public static bool isInGvGKassen()
	{
		return SceneManagerHelper.ActiveSceneName == Consts.Scene.gvgKassen;
	}

	public static bool isInGvGMain()
	{
		return SceneManagerHelper.ActiveSceneName == Consts.Scene.gvgMain;
	}

	/// <summary>
	/// 大名の家紋アイコン
	/// </summary>
	public static Sprite getDaimyoIcon(int daimyoId)
	{
		return Resources.Load<Sprite>("Prefabs/Kamon/" + daimyoId);
	}

	/// <summary>
	/// カンマ区切りで個数を持つプリファレンス (例: nanbanItem "0,0,6") の index 番目に num を足す
	/// </summary>
	public static void ChangeItemNum(string key, int index, int num)
	{
		// With "0,0,6", index 2 and num 3, the third count becomes 9 and "0,0,9" is stored; an
		// index past the list or a non-number entry throws.
		string[] items = PreviewLabs.PlayerPrefs.GetString(key).Split(',');
		items[index] = (int.Parse(items[index]) + num).ToString();
		PreviewLabs.PlayerPrefs.SetString(key, string.Join(",", items));
		PreviewLabs.PlayerPrefs.Flush();
	}

	/// <summary>
	/// このフレームで押された画面位置。押されていなければ Vector2.zero
	/// </summary>
	public static Vector2 GetTouchPosition()
	{
		// GetMouseButtonDown holds only in the frame of the press, so a held button gives zero
		// afterwards.
		if (Input.GetMouseButtonDown(0)) {
			return Input.mousePosition;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// オブジェクトを破棄する。isImmediate なら今すぐ (同じフレームで作り直す時)、でなければフレームの終わりに
	/// </summary>
	public static void DestroyObject(this GameObject obj, bool isImmediate)
	{
		if (isImmediate) {
			Object.DestroyImmediate(obj);
		} else {
			Object.Destroy(obj);
		}
	}

	public static bool GetActive(this GameObject obj)
	{
		return obj.activeSelf;
	}

	/// <summary>
	/// ログ用に中身を "{k:v, k:v}" で返す
	/// </summary>
	public static string ToStringFull<TKey, TValue>(this Dictionary<TKey, TValue> dic)
	{
		// An empty dictionary gives "{}".
		return "{" + string.Join(", ", dic.Select(pair => pair.Key + ":" + pair.Value).ToArray()) + "}";
	}
}
