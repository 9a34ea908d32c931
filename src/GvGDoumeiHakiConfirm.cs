/*
 * Shows a confirmation dialog for a Doumeihaki diplomacy entry and records a player's vote on it.
 * Show adds extra checks when opened from the menu, then ShowDialog builds the dialog from a
 * prefab under the object named Panel. Vote refreshes the player's record from the data store and
 * inserts the vote. Only after that insert succeeds does it call calcVote, which weighs every
 * stored Doumeihaki vote for the same gaikou object by Kokudaka against gvgGaikou.Score. Each
 * failing server step shows message 335 and closes the wait panel, and the success path closes it
 * too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class GvGDoumeiHakiConfirm {

	/// <summary>
	/// Name assigned to the ConfirmNo button after ShowDialog's non-menu branch rewires it.
	/// </summary>
	public const string BUTTON_NO = "DoumeiHakiConfirmNo";

	/// <summary>
	/// isFromMenu only adds checks. From the menu, a null or empty listTargetPlayer shows message
	/// 325 and stops, and Hyourou below 50 (for example 49) shows the Hyourou movie message instead
	/// of the dialog. Otherwise listTargetPlayer is not used at all.
	/// </summary>
	public static void Show(string message, GvGPlayer myGvGPlayer, List<GvGPlayer> listTargetPlayer, GameObject gaikouObject, GvGGaikou gvgGaikou, bool isFromMenu = false)
	{
		if (isFromMenu) {
			if (listTargetPlayer == null || listTargetPlayer.Count == 0) {
				Message.MakeMessage (325);
				return;
			}
		}
		if (!isFromMenu) {
			ShowDialog (message, myGvGPlayer, gaikouObject, gvgGaikou, isFromMenu);
		} else {
			int hyourou = Hyourou.get ();
			if (hyourou < 50) {
				Message.HyourouMovieMessage (true);
			} else {
				ShowDialog (message, myGvGPlayer, gaikouObject, gvgGaikou, isFromMenu);
			}
		}
	}

	private static void ShowDialog(string message, GvGPlayer myGvGPlayer, GameObject gaikouObject, GvGGaikou gvgGaikou, bool isFromMenu)
	{
		string path = "Prefabs/GvG/Gaikou/DoumeiHakiConfirm";

		// Needs the prefab at this path and a GameObject named Panel in the scene, since every
		// following line dereferences the results without a null check.
		GameObject dialog = UnityEngine.Object.Instantiate (Resources.Load (path)) as GameObject;
		dialog.transform.SetParent (GameObject.Find("Panel").transform);
		// Scale and position are reset after reparenting, which places the dialog at the Panel's
		// local origin at unit scale.
		dialog.transform.localScale = new Vector2 (1, 1);
		dialog.transform.localPosition = new Vector2 (0, 0);
		// A null message leaves the prefab's own Text content in place.
		if (message != null) {
			dialog.transform.Find ("Text").GetComponent<Text> ().text = message;
		}

		// Both branches give this child's GvGMenuGaikou the player and gaikou data.
		GvGMenuGaikou gvgMenuGaikou = dialog.transform.Find("DoumeiHakiConfirm").GetComponent<GvGMenuGaikou> ();
		gvgMenuGaikou.setInfo (myGvGPlayer, gaikouObject, gvgGaikou);

		// Non-menu branch: relabels texts with messages 343 and 344, hides several reward-style
		// children, and replaces the ConfirmNo button's GvGStart with a GvGMenuGaikou click
		// handler.
		if (!isFromMenu) {
			dialog.transform.Find ("DoumeiHakiConfirm").transform.Find ("Text").GetComponent<Text> ().text = Message.GetMessage (343);
			
			GameObject ConfirmNo = dialog.transform.Find ("ConfirmNo").gameObject;
			ConfirmNo.transform.Find("Text").GetComponent<Text> ().text = Message.GetMessage(344);
			
			// Only direct children of the dialog are checked; deeper descendants with these names
			// stay active.
			foreach(Transform child in dialog.transform) {
				string name = child.gameObject.name;
				if (name == "item" || name == "plus" || name == "minus" || name == "kunkouMinus") {
					child.gameObject.SetActive(false);
				}
			}
			// Destroy is deferred to the end of the frame, so GvGStart is still attached while the
			// new GvGMenuGaikou is added.
			UnityEngine.Object.Destroy(ConfirmNo.GetComponent<GvGStart>());
			GvGMenuGaikou closeScript = ConfirmNo.AddComponent<GvGMenuGaikou>();
			closeScript.setInfo (myGvGPlayer, gaikouObject, gvgGaikou);
			Button closeButton = ConfirmNo.GetComponent<Button> ();
			// Button's implicit bool is false when the component is missing, so the listener is
			// only wired when a Button exists.
			if (closeButton) {
				closeButton.onClick.AddListener (closeScript.OnClick);
			}
			
			ConfirmNo.name = BUTTON_NO;
		} else {
			// Menu branch: QA takes over the close button's local position and the close button is
			// hidden.
			GameObject close = dialog.transform.Find ("close").gameObject;
			Vector3 pos = close.transform.localPosition;
			dialog.transform.Find ("QA").localPosition = pos;
			close.SetActive(false);
		}
	}

	/// <summary>
	/// When the lookup returns at least one player, gvgPlayer is replaced by the first fetched
	/// record. An empty result keeps the passed-in object, and the vote is still inserted with it.
	/// </summary>
	public static void Vote(GvGGaikou gvgGaikou, GvGPlayer gvgPlayer, bool isAgree)
	{
		WaitPanel waitPanel = WaitPanel.Show ();

		GvGDataStore.getGvGPlayerListAsyncFromUserId (new List<string>() { gvgPlayer.UserId }, delegate (NCMBException e, List<GvGPlayer> list) {
			if (e != null) {
				Message.MakeMessage (335);
				waitPanel.Close ();
				return;
			}
			if (e == null && list.Count > 0) {
				gvgPlayer = list[0];
			}

			// The vote is stored under type Doumeihaki, keyed by the gaikou id (cast to int) and
			// ObjectId. Tallying runs only inside this callback, after the insert reports success.
			GvGDataStore.InsertGvGVoteAsync (GvGVote.VoteType.Doumeihaki, (int)gvgGaikou.GaikouId, gvgGaikou.ObjectId, gvgPlayer, isAgree, delegate (NCMBException e2) {
				if (e2 != null) {
					Message.MakeMessage (335);
					waitPanel.Close ();
					return;
				}
				calcVote (gvgGaikou, isAgree, waitPanel);
			});
		});

	}

	/// <summary>
	/// Removes the gaikou's doumeihaki button first, then loads every Doumeihaki vote for
	/// gvgGaikou.ObjectId. It sums Kokudaka into yes and no, and expresses each sum as a percentage
	/// of gvgGaikou.Score.
	/// </summary>
	private static void calcVote(GvGGaikou gvgGaikou, bool isAgree, WaitPanel waitPanel)
	{
		GvGUpdateChecker.getInstance ().RemoveGaikouButton ("doumeihaki", gvgGaikou);
		GvGDataStore.getGvGVoteWithTargetObjId(GvGVote.VoteType.Doumeihaki, gvgGaikou.ObjectId, delegate(NCMBException e, List<GvGVote> listVote) {
			if (e != null) {
				Message.MakeMessage(335);
				waitPanel.Close();
				return;
			}
			float yes = 0;
			float no = 0;
			foreach(GvGVote vote in listVote) {
				if (vote.IsAgree) {
					yes += vote.Kokudaka;
				} else {
					no += vote.Kokudaka;
				}
			}
			// Example: Score 1000, yes 600 and no 300 give 60 and 30, so the yes branch runs. With
			// yes 400 and no 400 both are 40, so neither branch runs. Yes is tested first, so it
			// wins if both reach 50.
			float yesPer = yes / gvgGaikou.Score * 100;
			float noPer = no / gvgGaikou.Score * 100;
			Debug.Log (string.Format ("doumeihaki yes:{0} no:{1}", yes, no));

			string message = string.Empty;
			bool isSendMessage = true;
			// Passing vote: starts three record deletions and one notification without waiting for
			// them. Each deletion failure only shows message 463. The chat notice is sent twice,
			// with -1 and with ToGvGDaimyoId as the second argument.
			if (yesPer >= 50) {
				message = String.Format(Message.GetMessage(460), Daimyo.getClanName(gvgGaikou.ToGvGDaimyoId));
				GvGDataStore.getInstance().deleteDoumeiRecord(gvgGaikou, delegate(NCMBException e2){
					if (e2 != null) {
						Message.MakeMessage(463);
					}
				});
				GvGDataStore.getInstance().deleteDoumeiHakiRecordAsyncStart(gvgGaikou, delegate(NCMBException e2){
					if (e2 != null) {
						Message.MakeMessage(463);
					}
				});
				GvGDataStore.getInstance().deleteDoumeiHakiRecordReverse(gvgGaikou, delegate(NCMBException e2){
					if (e2 != null) {
						Message.MakeMessage(463);
					}
				});
				// The notification carries both daimyo ids, the second under the daimyoId key with
				// 2 appended.
				Dictionary<string, object> param = new Dictionary<string, object>();
				param.Add(GvGNotification.Key.daimyoId, gvgGaikou.FromGvGDaimyoId);
				param.Add(GvGNotification.Key.daimyoId + "2", gvgGaikou.ToGvGDaimyoId);
				GvGDataStore.addGvGNotification(462, param, delegate(NCMB.NCMBException e3){
				});
				string emessage = String.Format(Message.GetMessage(462), Daimyo.getClanName(gvgGaikou.FromGvGDaimyoId), Daimyo.getClanName(gvgGaikou.ToGvGDaimyoId));
				ChatController.SendNotifyMessage(emessage, -1);
				ChatController.SendNotifyMessage(emessage, gvgGaikou.ToGvGDaimyoId);
			} else if (noPer >= 50) {
				message = String.Format(Message.GetMessage(461), Daimyo.getClanName(gvgGaikou.ToGvGDaimyoId));
				GvGDataStore.getInstance().deleteDoumeiHakiRecordAsyncStart(gvgGaikou, delegate(NCMBException e2){
					if (e2 != null) {
						Message.MakeMessage(463);
					}
				});
				string emessage = String.Format(Message.GetMessage(464), Daimyo.getClanName(gvgGaikou.ToGvGDaimyoId));
				ChatController.SendNotifyMessage(emessage, -1);
				emessage = String.Format(Message.GetMessage(465), Daimyo.getClanName(gvgGaikou.FromGvGDaimyoId), Daimyo.getClanName(gvgGaikou.ToGvGDaimyoId));
				ChatController.SendNotifyMessage(emessage, gvgGaikou.ToGvGDaimyoId);
				
			} else {
				// Neither side reached 50, so no records change and message 345 is shown.
				isSendMessage = false;
				message = Message.GetMessage(isAgree ? 345 : 345);
			}
			// The result shows at once, before the deletions started above have completed.
			Message.MakeMessage(message);

			waitPanel.Close();
		});
		
	}
}
