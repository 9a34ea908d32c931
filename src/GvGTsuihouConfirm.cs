/*
 * Shows the banishment dialog for two uses, proposing from the menu and voting, and records votes.
 * From the menu it needs 50 provisions, drops CPU players, the proposer and anyone already
 * proposed, and sorts by accumulated merit. For a vote it shows the list as given and adds a No
 * button. Vote refetches the voter and the target and stores the vote. calcVote then weighs agree
 * and disagree against the house's merit total; at 50 percent either way it settles the proposal
 * and notifies the house chat.
 */
using System.Collections.Generic;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 追放の確認ダイアログと投票
/// </summary>
public class GvGTsuihouConfirm
{
	// GvGMenuBouryaku が否の票として扱う名前
	private const string BUTTON_NO = "TsuihouConfirmNo";

	public static void Show(string message, GvGPlayer myGvGPlayer, List<GvGPlayer> listPlayer, GameObject Bouryaku, GvGBouryaku gvgBouryaku, bool isFromMenu = false, bool visibleFlg = false)
	{
		// A null or empty list ends with message 325 before anything else.
		if (listPlayer == null || listPlayer.Count == 0) {
			Message.MakeMessage(325);
			return;
		}
		if (!isFromMenu) {
			// 投票はそのまま表示
			ShowDialog(message, myGvGPlayer, listPlayer, Bouryaku, gvgBouryaku, true, isFromMenu);
			return;
		}
		// 追放の提案は兵糧50
		if (Hyourou.get() < 50) {
			Message.HyourouMovieMessage(true);
			return;
		}
		WaitPanel waitPanel = WaitPanel.Show();
		// Existing proposals are looked up by the first player's daimyo, so every player in
		// listPlayer should belong to that house.
		GvGDataStore.getInstance().getTsuihouListForSameDaimyo(listPlayer[0].GvGDaimyoId, delegate (NCMBException e, List<GvGBouryaku> list) {
			waitPanel.Close();
			if (e != null) {
				Message.MakeMessage(335);
				return;
			}
			// CPU・自分・提案中の相手を除く
			List<GvGPlayer> filteredPlayers = new List<GvGPlayer>();
			foreach (GvGPlayer player in listPlayer) {
				if (player.IsCPU || player.UserId == myGvGPlayer.UserId) {
					continue;
				}
				// Players who already have a pending proposal against them are dropped, so no one
				// is proposed twice.
				if (!list.Exists(x => x.TargetUserId == player.UserId)) {
					filteredPlayers.Add(player);
				}
			}
			if (filteredPlayers.Count == 0) {
				Message.MakeMessage(325);
				return;
			}
			// Sorted highest accumulated merit first.
			filteredPlayers.Sort((x, y) => y.KunkouAcm.CompareTo(x.KunkouAcm));
			// The caller's visibleFlg decides whether stats show here; the vote path always passes
			// true.
			ShowDialog(message, myGvGPlayer, filteredPlayers, Bouryaku, gvgBouryaku, visibleFlg, isFromMenu);
		});
	}

	private static void ShowDialog(string message, GvGPlayer myGvGPlayer, List<GvGPlayer> listPlayer, GameObject Bouryaku, GvGBouryaku gvgBouryaku, bool visibleFlg, bool isFromMenu)
	{
		GameObject confirmDialog = Object.Instantiate(Resources.Load("Prefabs/GvG/Bouryaku/TsuihouConfirm")) as GameObject;
		confirmDialog.transform.SetParent(GameObject.Find("Panel").transform);
		confirmDialog.transform.localScale = new Vector2(1, 1);
		confirmDialog.transform.localPosition = new Vector2(0, 0);
		if (message != null) {
			confirmDialog.transform.Find("Text").GetComponent<Text>().text = message;
		}

		GameObject content = confirmDialog.transform.Find("ScrollView").transform.Find("Content").gameObject;
		GvGRank gvgRank = new GvGRank();
		GameObject firstSlot = null;
		foreach (GvGPlayer player in listPlayer) {
			GameObject slot = Object.Instantiate(Resources.Load("Prefabs/GvG/Bouryaku/TsuihouSlot")) as GameObject;
			slot.name = "TsuihouSlot";
			slot.transform.SetParent(content.transform);
			slot.transform.localScale = new Vector2(1, 1);

			// The portrait sprite path is unit followed by the general id.
			slot.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load("Prefabs/Player/Sprite/unit" + player.GvGBusyoId, typeof(Sprite)) as Sprite;
			slot.transform.Find("Name").GetComponent<Text>().text = player.UserName;
			slot.transform.Find("Rank").GetComponent<Text>().text = gvgRank.getRank(player.RankId);
			// Hidden stats show ? instead of their values.
			slot.transform.Find("KunkouValue").GetComponent<Text>().text = visibleFlg ? player.KunkouAcm.ToString() : "?";
			slot.transform.Find("HpValue").GetComponent<Text>().text = visibleFlg ? GvGDataStore.getPlayerMaxHp(player).ToString() : "?";
			slot.transform.Find("AtkValue").GetComponent<Text>().text = visibleFlg ? player.ATK.ToString() : "?";
			slot.transform.Find("DfcValue").GetComponent<Text>().text = visibleFlg ? player.DFC.ToString() : "?";
			slot.GetComponent<GvGMenuBouryaku>().setCyouryakuInfo(content, myGvGPlayer, player, Bouryaku, gvgBouryaku);
			if (firstSlot == null) {
				firstSlot = slot;
			}
		}

		// 投票では否も票になる
		if (!isFromMenu) {
			confirmDialog.transform.Find("TsuihouConfirm").transform.Find("Text").GetComponent<Text>().text = Message.GetMessage(343);
			GameObject confirmNo = confirmDialog.transform.Find("ConfirmNo").gameObject;
			confirmNo.transform.Find("Text").GetComponent<Text>().text = Message.GetMessage(344);
			GvGMenuBouryaku noScript = confirmNo.AddComponent<GvGMenuBouryaku>();
			// The No button is bound to the first listed player.
			noScript.setCyouryakuInfo(content, myGvGPlayer, listPlayer[0], Bouryaku, gvgBouryaku);
			confirmNo.GetComponent<Button>().onClick.AddListener(noScript.OnClick);
			confirmNo.name = BUTTON_NO;
		}

		// 先頭を選択
		firstSlot.GetComponent<GvGMenuBouryaku>().OnClick();
		EventSystem.current.SetSelectedGameObject(firstSlot);
	}

	public static void Vote(GvGBouryaku gvgBouryaku, GvGPlayer myGvGPlayer, bool isAgree)
	{
		WaitPanel waitPanel = WaitPanel.Show();

		// 投票者と対象を取り直す
		GvGDataStore.getGvGPlayerListAsyncFromUserId(new List<string>() { myGvGPlayer.UserId, gvgBouryaku.TargetUserId }, delegate (NCMBException e, List<GvGPlayer> list) {
			if (e != null) {
				Message.MakeMessage(335);
				waitPanel.Close();
				return;
			}
			GvGPlayer voter = GvGDataStore.getGvGPlayerFromList(myGvGPlayer.UserId, list);
			GvGPlayer target = GvGDataStore.getGvGPlayerFromList(gvgBouryaku.TargetUserId, list);

			GvGDataStore.InsertGvGVoteAsync(GvGVote.VoteType.Tsuihou, (int)gvgBouryaku.BouryakuId, gvgBouryaku.ObjectId, voter, isAgree, delegate (NCMBException e2) {
				if (e2 != null) {
					Message.MakeMessage(335);
					waitPanel.Close();
					return;
				}
				// The tally runs only after this vote is stored, so the new vote is counted.
				calcVote(gvgBouryaku, target, waitPanel);
			});
		});
	}

	private static void calcVote(GvGBouryaku gvgBouryaku, GvGPlayer target, WaitPanel waitPanel)
	{
		// This proposal's notice button is removed before the tally, whatever the outcome.
		GvGUpdateChecker.getInstance().RemoveBouryakuButton(GvGUpdateChecker.NAME_TSUIHOU, gvgBouryaku);
		GvGDataStore.getGvGVoteWithTargetObjId(GvGVote.VoteType.Tsuihou, gvgBouryaku.ObjectId, delegate (NCMBException e, List<GvGVote> listVote) {
			if (e != null) {
				Message.MakeMessage(335);
				waitPanel.Close();
				return;
			}
			// 家の勲功累計(CPUを除く)に対する賛否の割合
			GvGDataStore.getTotalKunkouAcm(gvgBouryaku.ToGvGDaimyoId, delegate (NCMBException e2, int total) {
				if (e2 != null) {
					Message.MakeMessage(335);
					waitPanel.Close();
					return;
				}
				// Example: yesPer 55 passes; yesPer 30 with noPer 50 rejects; 40 and 40 leaves the
				// proposal open and shows message 345.
				float yesPer = GvGVote.getPercentVote(listVote, total, true);
				float noPer = GvGVote.getPercentVote(listVote, total, false);
				Debug.Log(string.Format("tsuihou yes:{0} no:{1}", yesPer, noPer));

				string message = Message.GetMessage(345);
				// Agree is tested first, so if both sides reached 50 the proposal passes.
				if (yesPer >= 50) {
					// 可決: 対象は浪人になる
					message = string.Format(Message.GetMessage(429), target.UserName);
					// Daimyo 0 leaves the target without a house; if this update fails, message
					// 463 appears but the proposal is still deleted.
					GvGDataStore.updateGvGDaimyoId(target.ObjectId, 0, delegate (NCMBException e3) {
						if (e3 != null) {
							Message.MakeMessage(463);
						}
					});
					deleteTsuihou(gvgBouryaku);
					ChatController.SendNotifyMessage(message, gvgBouryaku.ToGvGDaimyoId);
				} else if (noPer >= 50) {
					message = string.Format(Message.GetMessage(430), target.UserName);
					deleteTsuihou(gvgBouryaku);
					ChatController.SendNotifyMessage(message, gvgBouryaku.ToGvGDaimyoId);
				}
				// Shown in every outcome; if neither side reached 50 it is the default message.
				Message.MakeMessage(message);
				waitPanel.Close();
			});
		});
	}

	// 追放の提案と票を消す
	private static void deleteTsuihou(GvGBouryaku gvgBouryaku)
	{
		GvGDataStore.getInstance().DeleteRecordBouryakuWithVoteAsync(gvgBouryaku, delegate (NCMBException e) {
			if (e != null) {
				Message.MakeMessage(463);
			}
			// The tsuihou sync counter is incremented even when the deletion failed.
			GvGSyncDataManager.IncrementData(GvGSyncData.Column.tsuihou, null);
		});
	}
}
