/*
 * Builds the dead dialog over a dimming backdrop and handles its three buttons: rebirth, watch and
 * exit. Show is static: it instantiates the prefabs, then SetButtonInfo gives each button's own
 * GvGDeadDialog component the shared close board and callback, so the instance handlers can close
 * the whole dialog. Rebirth costs busyo dama, is confirmed through GvGKassenConfirmDialog, and is
 * charged only after the server update succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class GvGDeadDialog : MonoBehaviour
{
	/// <summary>
	/// Busyo dama needed for a rebirth; checked before the confirm dialog opens and subtracted only
	/// after a successful server update.
	/// </summary>
	private const int USE_BUSYODAMA_REBIRTH = 100;
	public delegate void CallbackOnClick (bool isYes);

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
		// The handlers play index 4, so the SEController object must carry at least five
		// AudioSources.
		audioSources = GameObject.Find ("SEController").GetComponents<AudioSource> ();
	}

	private void Update ()
	{
	}

	public static void Show (CallbackOnClick callback = null)
	{		
		AudioSource[] audioSources = GameObject.Find ("SEController").GetComponents<AudioSource> ();
		audioSources[0].Play (); //システム開く効果音

		GameObject canvas = GameObject.Find ("Canvas").gameObject;
		string pathTouchBack = "Prefabs/GvG/Kassen/TouchBackForGvGKassen";
		GameObject gameTouchBack = Instantiate (Resources.Load (pathTouchBack)) as GameObject;
		gameTouchBack.transform.SetParent (canvas.transform);
		gameTouchBack.transform.localScale = new Vector2 (1.5f, 1.5f);
		gameTouchBack.transform.localPosition = new Vector2 (0, 0);

		string path = "Prefabs/GvG/Kassen/DeadDialog";
		GameObject game = Instantiate (Resources.Load (path)) as GameObject;
		game.transform.SetParent (gameTouchBack.transform);
		game.transform.localScale = new Vector2 (0.8f, 0.8f);
		game.transform.localPosition = new Vector2 (0, 0);

		game.transform.Find ("TextMessage").GetComponent<Text> ().text = Message.GetMessage (384);

		// The board lives on the touch-back and is told which object to delete; every button gets
		// this same board, so any handler closes the one dialog.
		GvGCloseOneBoard board = gameTouchBack.GetComponent<GvGCloseOneBoard> ();
		board.deleteObj = game;
		SetButtonInfo (game, "RebirthButton", 381, board, callback);
		SetButtonInfo (game, "WatchButton", 382, board, callback);
		SetButtonInfo (game, "ExitButton", 383, board, callback);
	}

	private static void SetButtonInfo (GameObject gameObject, string name, int captionId, GvGCloseOneBoard board, CallbackOnClick callback)
	{
		GameObject targetObj = gameObject.transform.Find (name).gameObject;
		
		targetObj.transform.Find ("Text").GetComponent<Text> ().text = Message.GetMessage (captionId);
		
		GvGDeadDialog dio = targetObj.GetComponent<GvGDeadDialog> ();
		dio.CloseOneBoard = board;
		dio.Callback = callback;
	}

	public void OnClickRebirth ()
	{
		int busyoDama = BusyoDama.get ();
		// Example: with 80 dama the check fails and message 2 shows; with 100 or more the confirm
		// dialog opens with the current count formatted into message 378.
		if (busyoDama < USE_BUSYODAMA_REBIRTH) {
			Message.MakeMessage (2); //0個です
			return;
		}

		audioSources [4].Play (); //決定の効果音
		GvGKassenConfirmDialog.Show (
			string.Format (Message.GetMessage (378), busyoDama),
			delegate(bool isYes) {
				if (isYes) {
					// The dialog closes whether or not the update fails; dama are subtracted and
					// the scene rebirth runs only when no NCMBException came back.
					GvGDataStore.getInstance ().updateForRebirth (delegate(NCMBException e) {
						CloseDialog ();
						if (e != null) {
							Message.MakeMessage (386); //復活に失敗しました　の文言表示
						} else {
							BusyoDama.sub (USE_BUSYODAMA_REBIRTH, true);
							GvGGameScene.getInstance ().doRebirth ();
						}
					});
				}
			}
		);
	}

	public void OnClickWatch ()
	{
		CloseDialog ();
	}

	public void OnClickExit ()
	{
		audioSources [4].Play (); //決定の効果音

		GvGKassenConfirmDialog.Show (
			385,
			delegate(bool isYes) {
				if (isYes) {
					GvGExitButton.DoExit ();
				}
			}
		);
	}

	private void CloseDialog ()
	{
		audioSources [4].Play (); //決定の効果音
		gvgCloseOneBoard.OnClick ();
	}
}
