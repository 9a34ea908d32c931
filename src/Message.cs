/*
 * Looks up message text by id from a table that is loaded once and shared by all instances, and
 * builds popups from prefabs. The instance methods only forward to the static ones. Every popup
 * goes through makePopup, which parents it, resets its transform, writes the text and attaches
 * FadeuGUI. The touchable variants also add a Button whose click destroys the popup.
 * StonePowerupMessage instead builds a confirmation board over a touch-catching backdrop and wires
 * the board's confirm button from an existing one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メッセージ表 (Resources/Data/message_mst) の文言と、それを表示するポップアップ。
/// 文言は日本語のみで、どの langId でも日本語を返す。
/// </summary>
public class Message
{
	// id → 文言。初回に読み込む
	private static Dictionary<int, string> table;

	public Message()
	{
	}

	public string getMessage(int id)
	{
		return GetMessage(id);
	}

	public string getMessage(int id, int langId)
	{
		return GetMessage(id);
	}

	public static string GetMessage(int id)
	{
		// The table is filled on the first call only. Dictionary.Add throws if the master holds
		// the same id twice, and an id missing from the table throws KeyNotFoundException on
		// return.
		if (table == null) {
			Entity_message_mst mst = Resources.Load("Data/message_mst") as Entity_message_mst;
			table = new Dictionary<int, string>();
			foreach (Entity_message_mst.Param param in mst.param) {
				table.Add(param.id, param.message);
			}
		}
		return table[id];
	}

	public void makeMessage(string text)
	{
		MakeMessage(text);
	}

	public void makeMessage(int id)
	{
		MakeMessage(id);
	}

	public static GameObject MakeMessage(int id)
	{
		return MakeMessage(GetMessage(id));
	}

	/// <summary>
	/// Panel (無ければ Canvas) の下に出す。数秒で消え、タッチでも閉じる。
	/// </summary>
	public static GameObject MakeMessage(string text)
	{
		GameObject parent = GameObject.Find("Panel");
		if (parent == null) {
			parent = GameObject.Find("Canvas");
		}
		GameObject obj = makePopup("Prefabs/Common/Message", parent, text);
		// The Button makes the whole popup a tap target that destroys it before the fade ends.
		obj.AddComponent<Button>().onClick.AddListener(() => Object.Destroy(obj));
		return obj;
	}

	// 兵糧不足の知らせ。動画で兵糧を回復する仕組みは無いので、文言だけ出す
	public static void HyourouMovieMessage(bool flg)
	{
		MakeMessage(66);
	}

	/// <summary>
	/// 兵糧が足りない時、武将玉で城・砦を強化するボード。
	/// "YesStonePowerup" を押すと GvGAddParametorNaisei がスライダー1目盛り=武将玉100個で強化する。
	/// 残りが100以下 (isLast) なら1目盛りだけ。背景のタッチで閉じる。
	/// </summary>
	public static void StonePowerupMessage(Slider slider, GvGAddParametorNaisei confirm, bool isLast)
	{
		GameObject panel = GameObject.Find("Panel");
		GameObject back = Object.Instantiate(Resources.Load("Prefabs/Common/TouchBackForOne")) as GameObject;
		back.transform.SetParent(panel.transform);
		back.transform.localScale = new Vector2(1, 1);
		back.transform.localPosition = new Vector2(0, 0);

		GameObject board = Object.Instantiate(Resources.Load("Prefabs/GvG/Naisei/StonePowerupConfirm")) as GameObject;
		board.transform.SetParent(panel.transform);
		board.transform.localScale = new Vector2(1, 1);
		board.transform.localPosition = new Vector2(0, 0);
		// The backdrop's CloseOneBoard removes this board when the backdrop is touched.
		back.GetComponent<CloseOneBoard>().deleteObj = board;

		board.transform.Find("Text").GetComponent<Text>().text = GetMessage(294);
		Slider stoneSlider = board.transform.Find("StoneSlider").GetComponent<Slider>();
		// One slider step spends 100 busyo dama, so the maximum is the stock divided by 100;
		// isLast limits it to a single step.
		stoneSlider.maxValue = isLast ? 1 : BusyoDama.get() / 100;
		stoneSlider.value = 1;

		// 強化の対象と内政画面の表示先は確定ボタンから写す
		GvGAddParametorNaisei yes = board.transform.Find("YesStonePowerup").GetComponent<GvGAddParametorNaisei>();
		yes.StoneSlider = stoneSlider;
		yes.Slider = slider;
		yes.Confirm = confirm;
		yes.slot = confirm.slot;
		yes.HpAdd = confirm.HpAdd;
		yes.AtkAdd = confirm.AtkAdd;
		yes.DfcAdd = confirm.DfcAdd;
		yes.MinusText = confirm.MinusText;
		yes.PlusText = confirm.PlusText;
		yes.touchBackObj = back;
	}

	// 合戦中、2行の文言を出す
	public static void MakeKassenMesage2Line(string text)
	{
		makePopup("Prefabs/GvG/Kassen/KassenMessage2Line", GameObject.Find("Canvas"), text);
	}

	// 合戦中の文言。タッチでも閉じる
	public static void MakeKassenMessageTouchable(string text)
	{
		GameObject obj = makePopup("Prefabs/GvG/Kassen/KassenMessage", GameObject.Find("Canvas"), text);
		obj.AddComponent<Button>().onClick.AddListener(() => Object.Destroy(obj));
	}

	// ポップアップを作り、子の MessageText に文言を入れる。FadeuGUI が数秒後に消す
	private static GameObject makePopup(string path, GameObject parent, string text)
	{
		Debug.Log(text);
		GameObject obj = Object.Instantiate(Resources.Load(path)) as GameObject;
		// SetParent keeps the world transform by default, so scale and local position are reset
		// afterwards to sit centred at the parent's scale.
		obj.transform.SetParent(parent.transform);
		obj.transform.localScale = new Vector2(1, 1);
		obj.transform.localPosition = new Vector2(0, 0);
		obj.transform.Find("MessageText").GetComponent<Text>().text = text;
		obj.AddComponent<FadeuGUI>();
		return obj;
	}
}
