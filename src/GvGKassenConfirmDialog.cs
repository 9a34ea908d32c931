/*
 * Generic two-button dialog for the GvG battle screens, opened by the static Show overloads with a
 * message id or text and optional caption ids. Show builds a dark touch-back and the dialog
 * prefab, then SetButtonInfo gives each button's own GvGKassenConfirmDialog the shared close board
 * and the caller's callback. The instance handlers close the dialog first and then report true or
 * false to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class GvGKassenConfirmDialog : MonoBehaviour
{
	public delegate void CallbackOnClick (bool isYes);

	/// <summary>
	/// Default caption message ids for the yes and no buttons.
	/// </summary>
	private const int ID_YES = 379;
	private const int ID_NO = 380;
	
	private AudioSource[] audioSources;
	private GvGCloseOneBoard gvgCloseOneBoard = null;
	private CallbackOnClick callbackOnClick = null;

	public GvGCloseOneBoard CloseOneBoard {
		set {
			gvgCloseOneBoard = value;
		}
	}

	public CallbackOnClick Callback {
		set {
			callbackOnClick = value;
		}
	}

	private void Start ()
	{
		// The handlers rely on index 4 for yes and index 1 for no, so the SEController needs at
		// least five AudioSources.
		audioSources = GameObject.Find ("SEController").GetComponents<AudioSource> ();
	}

	private void Update ()
	{
	}

	public static void Show (int messageId, CallbackOnClick callback, int buttonYesId = ID_YES, int buttonNoId = ID_NO)
	{
		Show (Message.GetMessage (messageId), callback, buttonYesId, buttonNoId);
	}

	public static void Show (string message, CallbackOnClick callback, int buttonYesId = ID_YES, int buttonNoId = ID_NO)
	{
		AudioSource[] audioSources = GameObject.Find ("SEController").GetComponents<AudioSource> ();
		audioSources [0].Play (); //システム開く効果音

		GameObject canvas = GameObject.Find ("Canvas");
		float scaleX = 1.5f;
		// Without a Canvas the dialog goes under Panel with an X scale of 1.2 instead of 1.5; the
		// Y scale stays 1.5.
		if (canvas == null) {
			canvas = GameObject.Find ("Panel");
			scaleX = 1.2f;
		}
		string pathTouchBack = "Prefabs/GvG/Kassen/TouchBackForGvGKassen";
		GameObject gameTouchBack = Instantiate (Resources.Load (pathTouchBack)) as GameObject;
		gameTouchBack.transform.SetParent (canvas.transform);
		gameTouchBack.transform.localScale = new Vector2 (scaleX, 1.5f);
		gameTouchBack.transform.localPosition = new Vector2 (0, 0);
		gameTouchBack.GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0.9f); 
		
		string path = "Prefabs/GvG/Kassen/ConfirmDialog";
		GameObject game = Instantiate (Resources.Load (path)) as GameObject;
		game.transform.SetParent (gameTouchBack.transform);
		game.transform.localScale = new Vector2 (0.8f, 0.8f);
		game.transform.localPosition = new Vector2 (0, 0);
		
		game.transform.Find ("TextMessage").GetComponent<Text> ().text = message;

		// The board is told which object to delete, and both buttons share it, so either handler
		// closes the same dialog.
		GvGCloseOneBoard board = gameTouchBack.GetComponent<GvGCloseOneBoard> ();
		board.deleteObj = game;
		SetButtonInfo (game, "YesButton", buttonYesId, board, callback);
		SetButtonInfo (game, "NoButton", buttonNoId, board, callback);
	}
			
	private static void SetButtonInfo (GameObject gameObject, string name, int captionId, GvGCloseOneBoard board, CallbackOnClick callback)
	{
		GameObject targetObj = gameObject.transform.Find (name).gameObject;
			
		targetObj.transform.Find ("Text").GetComponent<Text> ().text = Message.GetMessage (captionId);
		
		GvGKassenConfirmDialog dio = targetObj.GetComponent<GvGKassenConfirmDialog> ();
		dio.CloseOneBoard = board;
		dio.Callback = callback;
	}

	public void OnClickYes ()
	{
		audioSources [4].Play (); //決定の効果音
		gvgCloseOneBoard.OnClick ();
		// The callback is optional; when null the click only closes the dialog.
		if (callbackOnClick != null) {
			callbackOnClick (true);
		}
	}

	public void OnClickNo ()
	{
		gvgCloseOneBoard.OnClick ();
		audioSources [1].Play (); //キャンセル
		if (callbackOnClick != null) {
			callbackOnClick (false);
		}
	}
}
