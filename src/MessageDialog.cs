/*
 * Builds modal confirm dialogs from prefabs: a TouchBackForOne backdrop under the panel and a
 * board with title, message and yes/no buttons. Each button gets its own MessageDialog component
 * that holds its callback and the backdrop; a click runs the callback and then closes through the
 * backdrop's CloseOneBoard, which is linked to delete the board. The int overload turns message
 * IDs into strings and calls the string overload. The kokudaka variant uses another board, falls
 * back to Canvas when there is no Panel, shows a quantity and leaves out the help icon during GvG
 * battle.
 */
using UnityEngine;
using UnityEngine.UI;
using PreviewLabs;
using UnityEngine.SceneManagement;

/// <summary>
/// メッセージ表示のダイアログ。
/// 使い方：	MessageDialog.MakeConfirmDialog(
///				Message.GetMessage(326),
///				Message.GetMessage(454),
///				Message.GetMessage(452),
///				Message.GetMessage(453),
///				createItem,
///				close);
///  ここでcreateItem、closeはConfirmDialogCallbackのインスタンス。createItem、closeそれぞれをyes,noの処理
/// </summary>
public class MessageDialog : MonoBehaviour
{
	/// <summary>
	/// Set only on the per-button instances that InitButton creates, not on the board itself.
	/// </summary>
	private ConfirmDialogCallback callback;
	private GameObject back;
	
	/// <summary>
	/// ボタンが押されたときのハンドラ
	/// </summary>
	public delegate void ConfirmDialogCallback();
	
	/// <summary>
	/// コールバックを登録します
	/// </summary>
	public void setCallback(ConfirmDialogCallback callback)
	{
		this.callback = callback; 
	}
	
	/// <summary>
	/// 背景オブジェクトを登録します。ダイアログを閉じるときに、この背景オブジェクトのCloseOneBoardを使用します。
	/// </summary>
	/// <param name="back">背景オブジェクト</param>
	public void setBackObject(GameObject back) {
		this.back = back;
	}

	void Start()
	{
	}
	
	void Update()
	{
	}
	
	// ダイアログを閉じます
	public void CloseDialog()
	{
		// Unity's object test also treats a destroyed backdrop as absent, so a second close does
		// nothing.
		if (this.back) {
			CloseOneBoard ctr = this.back.GetComponent<CloseOneBoard>();
			if (ctr) {
				// The backdrop's CloseOneBoard has the board as deleteObj, so this removes
				// backdrop and dialog together.
				ctr.OnClick();
			}
		}
	}
	
	public static void MakeConfirmDialog(int titleId, int messageId, int textButtonYesId, int textButtonNoId, ConfirmDialogCallback callbackYes, ConfirmDialogCallback callbackNo, bool noLayerChangeFlg = false)
	{
		MakeConfirmDialog(Message.GetMessage(titleId),
						  Message.GetMessage(messageId),
						  Message.GetMessage(textButtonYesId),
						  Message.GetMessage(textButtonNoId),
						  callbackYes,
						  callbackNo,
						  noLayerChangeFlg);
	}
	
	public static void MakeConfirmDialog(string title, string message, string textButtonYes, string textButtonNo, ConfirmDialogCallback callbackYes, ConfirmDialogCallback callbackNo, bool noLayerChangeFlg = false)
	{
		SoundSE.Play(SoundSE.Type.Taiko_YES);
		
		// Needs an object named Panel in the scene; unlike the kokudaka variant there is no
		// fallback.
		GameObject panel = GameObject.Find("Panel").gameObject;
		
		// 背景画面を作成
		string prefabName = "Prefabs/Common/TouchBackForOne";
		GameObject Back = Instantiate(Resources.Load(prefabName)) as GameObject;
		
		Back.transform.SetParent(panel.transform);
		Back.transform.localScale = new Vector2 (1.0f, 1.0f);
		Back.transform.localPosition = new Vector2 (0.0f, 0.0f);
		
		// 概要ダイアログを作成
		string prefabFilePath = "Prefabs/Map/common/AddHyourouBoard";
		GameObject dialog = Instantiate(Resources.Load(prefabFilePath)) as GameObject;
		
		dialog.transform.SetParent(panel.transform);

		// In shisya, naisei and pvp the board is squashed to 0.8 height; every other scene keeps
		// full scale.
		if (SceneManagerHelper.ActiveSceneName != "shisya" &&
			SceneManagerHelper.ActiveSceneName != "naisei" &&
			SceneManagerHelper.ActiveSceneName != "pvp"	) {
			dialog.transform.localScale = new Vector2 (1.0f, 1.0f);
		} else {
			dialog.transform.localScale = new Vector2 (1.0f, 0.8f);
		}
		dialog.transform.localPosition = new Vector2 (0.0f, 0.0f);
		

		if (SceneManagerHelper.ActiveSceneName == "pvp") {
			Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
			// In pvp the canvas is moved to the UI sorting layer while the dialog is shown.
			canvas.sortingLayerName = "UI";
		}

		// 「?」アイコン
		string qaPrefabFilePath = "Prefabs/Common/Question";
		GameObject qa = Instantiate(Resources.Load(qaPrefabFilePath)) as GameObject;
		qa.transform.SetParent(dialog.transform);

		// 座標をUI用に変える
		qa.transform.localScale = new Vector2(1.0f, 1.0f);
		RectTransform qaTr = qa.GetComponent<RectTransform>();
		// Places the help icon at the board's upper-left, 258 units left and up from the anchor.
		qaTr.anchoredPosition = new Vector3 (-258.0f, 258.0f, 0f);
		qaTr.sizeDelta = new Vector2 (25.0f, 33.0f);

		// QA画像押下に使用するので、obj名を指定
		qa.name = "qa";
		// 履歴データIDの指定
		qa.GetComponent<QA>().qaId = 7;

		// ダイアログを閉じた時に削除するオブジェクトを指定
		Back.GetComponent<CloseOneBoard>().deleteObj = dialog;

		// 退避していた無効にしているオブジェクトを再度有効にするために退避フラグON
		Back.GetComponent<CloseOneBoard>().noLayerChangeFlg = noLayerChangeFlg;

		// メッセージ
		replaceText(dialog, "TitleName", title);
		replaceText(dialog, "Message", message);
		// The plain confirm dialog hides the item image; the kokudaka variant keeps it to show the
		// amount.
		dialog.transform.Find("ItemImage").gameObject.SetActive(false);

		// ボタン
		InitButton(dialog, "YesButton", textButtonYes, Back, callbackYes);
		InitButton(dialog, "NoButton", textButtonNo, Back, callbackNo);
	}

	public static void MakeKokudakaConfirmDialog(string title, string message, string textButtonYes, string textButtonNo, int kokudakaNum, ConfirmDialogCallback callbackYes, ConfirmDialogCallback callbackNo, bool noLayerChangeFlg = false)
	{

		// 背景画面を作成
		SoundSE.Play(SoundSE.Type.Taiko_YES);

		GameObject panel;
		// Scenes with no Panel object get the dialog under Canvas instead.
		if (GameObject.Find("Panel")) {
			panel = GameObject.Find("Panel").gameObject;
		} else {
			panel = GameObject.Find("Canvas").gameObject;
		}
		
		string prefabName = "Prefabs/Common/TouchBackForOne";
		GameObject Back = Instantiate(Resources.Load(prefabName)) as GameObject;
		
		Back.transform.SetParent(panel.transform);
		Back.transform.localScale = new Vector2 (1.0f, 1.0f);
		Back.transform.localPosition = new Vector2 (0.0f, 0.0f);
		
		// 概要ダイアログを作成
		string prefabFilePath = "Prefabs/GvG/Bouryaku/BetrayConfirmBoard";
		GameObject dialog = Instantiate(Resources.Load(prefabFilePath)) as GameObject;
		
		dialog.transform.SetParent(panel.transform);

		if (SceneManagerHelper.ActiveSceneName != "shisya" &&
			SceneManagerHelper.ActiveSceneName != "naisei" &&
			SceneManagerHelper.ActiveSceneName != "pvp"	) {
				// During GvG battle the board is widened to 1.2 horizontally.
				if (AppUtil.isInGvGKassen()) {
					dialog.transform.localScale = new Vector2 (1.2f, 1.0f);
				} else {
					dialog.transform.localScale = new Vector2 (1.0f, 1.0f);
				}
		} else {
			dialog.transform.localScale = new Vector2 (1.0f, 0.8f);
		}

		dialog.transform.localPosition = new Vector2 (0.0f, 0.0f);

		if (SceneManagerHelper.ActiveSceneName == "pvp") {
			Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
			canvas.sortingLayerName = "UI";
		}

		// GVG戦では「?」アイコン無し
		if (! AppUtil.isInGvGKassen()) {
			// 「?」アイコン
			string qaPrefabFilePath = "Prefabs/Common/Question";
			GameObject qa = Instantiate(Resources.Load(qaPrefabFilePath)) as GameObject;
			qa.transform.SetParent(dialog.transform);
			
			// 座標をUI用に変える
			qa.transform.localScale = new Vector2(1.0f, 1.0f);
			RectTransform qaTr = qa.GetComponent<RectTransform>();
			qaTr.anchoredPosition = new Vector3 (-258.0f, 258.0f, 0f);
			qaTr.sizeDelta = new Vector2 (25.0f, 33.0f);
			
			// QA画像押下に使用するので、obj名を指定
			qa.name = "qa";
			// 裏切りの説明
			qa.GetComponent<QA>().qaId = 63;
		}

		// ダイアログを閉じた時に削除するオブジェクトを指定
		Back.GetComponent<CloseOneBoard>().deleteObj = dialog;
		// 退避していた無効にしているオブジェクトを再度有効にするために退避フラグON
		Back.GetComponent<CloseOneBoard>().noLayerChangeFlg = false;
	
		// メッセージ
		replaceText(dialog, "TitleName", title);
		replaceText(dialog, "Message", message);
		// The amount is written into the item image's text, e.g. 500 shows as "x 500".
		replaceText(dialog, "ItemImage/Text", string.Format("x {0}", kokudakaNum));
		
		// ボタン
		InitButton(dialog, "YesButton", textButtonYes, Back, callbackYes);
		InitButton(dialog, "NoButton", textButtonNo, Back, callbackNo);
	}

	// ボタンの初期化
	static private void InitButton(GameObject parent, string objectName, string text, GameObject back, ConfirmDialogCallback callback){
		// A board without the named button is left as it is and gets no callback.
		Transform trans = parent.transform.Find(objectName);
		if(trans){
			Transform textTrans = trans.Find("Text");
			if(textTrans){
				textTrans.gameObject.GetComponent<Text>().text = text;
			}
			// The board prefab's buttons carry an AddHyourou component; it is removed so the
			// button is driven by the MessageDialog added next.
			Destroy(trans.gameObject.GetComponent<AddHyourou>());

			// Each button gets its own instance holding that button's callback and the shared
			// backdrop.
			MessageDialog dialog = trans.gameObject.AddComponent<MessageDialog>();
			dialog.setCallback(callback);
			dialog.setBackObject(back);
			Button bt = trans.gameObject.GetComponent<Button>();
			if(bt){
				// The handler is added next to any listeners already on the button rather than
				// replacing them.
				bt.onClick.AddListener(dialog.OnClick);
			}
		}
	}
	
	static private void replaceText(GameObject parent, string objectName, string text){
		Transform trans = parent.transform.Find(objectName);
		if(trans){
			trans.gameObject.GetComponent<Text>().text = text;
		}
	}

	/// <summary>
	/// ダイアログの各種ボタンが押された（Yes/No/OK）
	/// </summary>
	public void OnClick()
	{
		// A button with a null callback does nothing on click, and the dialog stays open.
		if(this.callback != null){
			this.callback();
			// ダイアログを閉じる
			CloseDialog();
		}
	}
}
