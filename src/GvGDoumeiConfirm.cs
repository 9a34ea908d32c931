/*
 * Shows the doumei confirmation dialog and records doumei votes. Show gates the menu path: it
 * needs a non-empty target list and at least 50 hyourou, while the non-menu path opens the dialog
 * directly. ShowDialog turns the non-menu version into a vote prompt with a GvGMenuGaikou on its
 * No button. Vote refreshes the voter's player record, inserts the vote, then rechecks all doumei
 * votes for the gaikou and marks it isDoumei when agree kokudaka reaches disagree kokudaka.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class GvGDoumeiConfirm
{
	public const string BUTTON_NO = "DoumeiConfirmNo";
	
	public static void Show (string message, GvGPlayer myGvGPlayer, List<GvGPlayer> listTargetPlayer, GameObject gaikouObject, GvGGaikou gvgGaikou, bool isFromMenu = false)
	{
		if (isFromMenu) {
			if (listTargetPlayer == null || (listTargetPlayer.Count == 0)) {
				Message.MakeMessage (325); //とりあえずエラーのメッセージ
				return;
			}
		}

		if (!isFromMenu) {
			ShowDialog(message, myGvGPlayer, gaikouObject, gvgGaikou, isFromMenu);
		} else {
			int hyourou = Hyourou.get ();
			// Example: with 49 hyourou the shortage message shows and no dialog opens; 50 passes.
			// Hyourou is only checked here, not subtracted.
			if (hyourou < 50) {
				Message.HyourouMovieMessage (true);		//兵糧足りない時のメッセージ
				return;
			}

			ShowDialog(message, myGvGPlayer, gaikouObject, gvgGaikou, isFromMenu);
		}
	}
	
	private static void ShowDialog(string message, GvGPlayer myGvGPlayer, GameObject gaikouObject, GvGGaikou gvgGaikou, bool isFromMenu)
	{
		string path = "Prefabs/GvG/Gaikou/DoumeiConfirm";
		GameObject game = Object.Instantiate (Resources.Load (path)) as GameObject;
		game.transform.SetParent (GameObject.Find("Panel").transform);
		game.transform.localScale = new Vector2 (1, 1);
		game.transform.localPosition = new Vector2 (0, 0);
		
		if (message != null) {
			game.transform.Find ("Text").GetComponent<Text> ().text = message;
		}
		
		GvGMenuGaikou gaikouMenu = game.transform.Find ("DoumeiConfirm").GetComponent<GvGMenuGaikou> ();
		gaikouMenu.setInfo (myGvGPlayer, gaikouObject, gvgGaikou);
		
		// Non-menu path: the captions become messages 343 and 344 and the item, plus, minus and
		// kunkouMinus children are hidden, leaving a plain two-button vote.
		if (!isFromMenu) {
			game.transform.Find ("DoumeiConfirm").transform.Find("Text").GetComponent<Text>().text = Message.GetMessage(343);
			GameObject gameNo = game.transform.Find ("ConfirmNo").gameObject;
			gameNo.transform.Find ("Text").GetComponent<Text> ().text = Message.GetMessage (344);

			foreach (Transform child in game.transform) {
				string name = child.gameObject.name;
				if (name == "item" || name == "plus" || name == "minus" || name == "kunkouMinus") {
					child.gameObject.SetActive (false);
				}
			}
			
			// The No button's GvGStart is replaced by a GvGMenuGaikou carrying the same info, and
			// its click is wired in code.
			Object.Destroy (gameNo.GetComponent<GvGStart> ());
			var noMenu = gameNo.AddComponent<GvGMenuGaikou>();
			noMenu.setInfo (myGvGPlayer, gaikouObject, gvgGaikou);
			
			Button button = gameNo.GetComponent<Button>();
			if (button) {
				button.onClick.AddListener(noMenu.OnClick);
			}
			
			gameNo.name = BUTTON_NO;			//noMenuするとき名前消えるので
		} else {
			// Menu path: the QA object takes the close button's position and the close button is
			// hidden.
			GameObject gameClose = game.transform.Find ("close").gameObject;
			Vector3 vec = gameClose.transform.localPosition;
			game.transform.Find("QA").localPosition = vec;
			gameClose.SetActive(false);
		}
	}

	public static void Vote (GvGGaikou gvgGaikou, GvGPlayer gvgPlayer, bool isAgree)
	{
		WaitPanel wait = WaitPanel.Show ();
		// Fetches the voter's latest record so the stored vote uses current data; on error or an
		// empty list the passed-in player is used instead.
		GvGDataStore.getGvGPlayerListAsyncFromUserId (new List<string> (){ gvgPlayer.UserId }, delegate(NCMBException e1, List<GvGPlayer> list) {
			if (e1 == null && list.Count > 0) {
				gvgPlayer = list [0];
			}
			GvGDataStore.InsertGvGVoteAsync (
				GvGVote.VoteType.Doumei, (int)gvgGaikou.GaikouId, gvgGaikou.ObjectId, gvgPlayer, isAgree, delegate(NCMBException e2) {
				if (e2 != null) {
					Message.MakeMessage (335); //とりあえずエラーのメッセージ
				} else {
					int msgID = isAgree ? 345 : 345;
					Message.MakeMessage (msgID);
					GvGUpdateChecker.getInstance().RemoveGaikouButton("doumei", gvgGaikou);
					// 賛成票の石高が投票済みの半分以上なら同盟成立 (結果タブの賛成率と同じ)
					GvGDataStore.getGvGVoteWithTargetObjId (GvGVote.VoteType.Doumei, gvgGaikou.ObjectId, delegate(NCMBException e3, List<GvGVote> listVote) {
						// Both percents use max 1, so they compare kokudaka sums times 100: agree
						// 300 vs disagree 200 gives 30000 >= 20000 and the gaikou is saved with
						// isDoumei true. A tie also passes; a disagree vote never triggers the
						// save.
						if (isAgree && e3 == null && GvGVote.getPercentVote (listVote, 1, true) >= GvGVote.getPercentVote (listVote, 1, false)) {
							new NCMBObject (GvGGaikou.Table){ ObjectId = gvgGaikou.ObjectId, [GvGGaikou.Column.isDoumei] = true }.SaveAsync ();
						}
					});
				}
				// The wait panel closes once the insert returns, failed or not, without waiting
				// for the tally query.
				wait.Close ();
			});
		});
	}
}
