/*
 * Opens one of three GvG info popups, picked by the clicked object's name: a rank table, a reward
 * table or an experience ranking. The rank and reward branches each place a TouchBackForOne
 * backdrop and a RankScrollBoard under Panel and link the backdrop's CloseOneBoard to the board so
 * they close together. The rank table is filled at once from the gvg_rank_mst asset; the reward
 * table is filled later from the fetched reward list, with rewards grouped into one row per rank
 * range. addItemSlot builds a single reward item and is also used by the victory screen.
 */
using System.Collections.Generic;
using NCMB;
using PreviewLabs;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;


public class GvGPopup : MonoBehaviour
{
	/// <summary>
	/// Set on each rank-popup click from the player's accumulated kunkou, then compared with every
	/// table row's ID.
	/// </summary>
	public int rankId;

	public void OnClick()
	{
		// ダイアログの親となるパネル
		GameObject panel = GameObject.Find("Panel").gameObject;

		// SEの再生
		AudioSource[] audios = GameObject.Find("SEController").GetComponents<AudioSource>();
		// The first AudioSource on SEController is the click sound, played for every popup type.
		audios[0].Play();

		// The branch is chosen by this object's name; any other name only plays the sound.
		if(this.name == "RankPopup")
		{
			//背景画面を作成
			string TouchBackForOnePrefabFilePath = "Prefabs/Common/TouchBackForOne";
			GameObject TouchBackForOne = Instantiate(Resources.Load(TouchBackForOnePrefabFilePath)) as GameObject;
			
			TouchBackForOne.transform.SetParent(panel.transform);
			TouchBackForOne.transform.localScale = new Vector2 (1.0f, 1.0f);

			//ランキング概要ダイアログを作成
			string RankingGuidePrefabFilePath = "Prefabs/GvG/Common/RankScrollBoard";
			GameObject RankingGuideBoard = Instantiate(Resources.Load(RankingGuidePrefabFilePath)) as GameObject;
			
			RankingGuideBoard.transform.SetParent(panel.transform);
			RankingGuideBoard.transform.localScale = new Vector2 (1.3f, 1.3f);
			RankingGuideBoard.transform.localPosition = new Vector2 (0.0f, 0.0f);
			
			//ランキングダイアログが閉じられるとき同時に背景画面も閉じるイベントを付与
			TouchBackForOne.GetComponent<CloseOneBoard>().deleteObj = RankingGuideBoard;


			//ランキングデータを取得する
			Entity_gvg_rank_mst Entity_gvg_rank = Resources.Load("Data/gvg_rank_mst") as Entity_gvg_rank_mst;

			//ランキング項目のスロットを作る
			string slotPrefabFilePath = "Prefabs/GvG/Common/RankSlot";			//記載する項目のスロット
			// 表
			Transform contentSlot;
			contentSlot = RankingGuideBoard.transform.Find("ScrollView").transform.Find("Content").transform;
			// 色
			Color slotColor;
			slotColor = new Color( 0f, 0f, 0f, 1f );

			// 現在の位を取得
			GvGRank gvg = new GvGRank ();
			// The data store is found by object name here, not through getInstance.
			rankId = gvg.getRankId (GameObject.Find ("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer.KunkouAcm);

			//ランク表の各項目をスロットに記載する。
			for(int i=0; i < Entity_gvg_rank.param.Count; i++)
			{
				//役職を数値で管理
				int id = Entity_gvg_rank.param[i].id;
				// The original ID is kept for the color comparison, because id is reversed below
				// for display.
				int rankLevel = id;
				string rank = Entity_gvg_rank.param[i].rank;
				int totalKunkou = Entity_gvg_rank.param[i].totalKunkou;
				// Reverses the numbering for display: with 10 rows, ID 1 shows as 10 and ID 10
				// shows as 1.
				id = Entity_gvg_rank.param.Count - id + 1;


				//スロットを生成
				GameObject obj = Instantiate(Resources.Load(slotPrefabFilePath)) as GameObject;
				obj.transform.SetParent(contentSlot);

				//各項目を挿入
				obj.transform.Find("id").GetComponent<Text>().text =
					string.Format(obj.transform.Find("id").GetComponent<Text>().text, id.ToString());
				obj.transform.Find("rank").GetComponent<Text>().text = rank;
				obj.transform.Find("totalKunkou").GetComponent<Text>().text = totalKunkou.ToString();
				obj.transform.localScale = new Vector2 (1.0f, 1.0f);

				// 現在の位より上の項目は色を反映する
				if(rankId < rankLevel)
				{
					// 色を反映する
					obj.GetComponent<Image>().color = slotColor;
				}
			}
		}
		else if (this.name == "RewardPopup")
		{
			// Stays up until the reward callback runs; both branches of that callback close it.
			WaitPanel waitPanel = WaitPanel.Show();

			//背景画面を作成
			string TouchBackForOnePrefabFilePath = "Prefabs/Common/TouchBackForOne";
			GameObject TouchBackForOne = Instantiate(Resources.Load(TouchBackForOnePrefabFilePath)) as GameObject;
			
			TouchBackForOne.transform.SetParent(panel.transform);
			TouchBackForOne.transform.localScale = new Vector2 (1.0f, 1.0f);

			// 報酬Popup概要ダイアログを作成
			string RewardGuidePrefabFilePath = "Prefabs/GvG/Common/RankScrollBoard";
			GameObject RewardGuideBoard = Instantiate(Resources.Load(RewardGuidePrefabFilePath)) as GameObject;
			
			RewardGuideBoard.transform.SetParent(panel.transform);
			RewardGuideBoard.transform.localScale = new Vector2 (1.3f, 1.3f);
			RewardGuideBoard.transform.localPosition = new Vector2 (0.0f, 0.0f);
			
			//報酬概要ダイアログが閉じられるとき同時に背景画面も閉じるイベントを付与
			TouchBackForOne.GetComponent<CloseOneBoard>().deleteObj = RewardGuideBoard;
			
			// 報酬項目のスロットを作る
			// 表
			Transform parentContent;
			parentContent = RewardGuideBoard.transform.Find("ScrollView").transform.Find("Content").transform;
			RewardGuideBoard.transform.Find("TitleName").GetComponent<Text>().text = "報酬";

			GvGDataStore.getRewardListAsync((NCMB.NCMBException e, List<GvGReward> gvgRewardList) => {
				if (e != null) {
					// On failure only a log is written and the wait panel is closed, so the board
					// stays empty.
					Debug.LogErrorFormat ("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
					// 非同期処理後は、Closeされている可能性があるため、ローディング画面は消しておく
					waitPanel.Close();
				} else {
					//報酬PopUp用のアイテムスロット
					List<string> jpgs = new List<string> ();	// 文字種格納用リスト
					string slotPrefabFilePath = "Prefabs/GvG/Reward/RewardSlot";	//記載する項目のスロット

					/**
					 * Rewardリストを回してスロットを作る。
					 */
					foreach(GvGReward gvgReward in gvgRewardList) {
						// The row label is "from-to" for a range, e.g. "1-3", and a single number
						// when both ends match.
						string rankSlotId = string.Empty;
						if (gvgReward.RankFrom != gvgReward.RankTo) {
							rankSlotId = gvgReward.RankFrom.ToString() + "-" + gvgReward.RankTo.ToString();
						} else {
							rankSlotId = gvgReward.RankFrom.ToString();
						}

						// 既に存在していなければ、新たにスロットを生成する
						if(!parentContent.Find(rankSlotId)) {
							//順位の行を生成。
							GameObject item = Instantiate(Resources.Load(slotPrefabFilePath)) as GameObject;
							item.transform.SetParent(parentContent);
							item.transform.Find("rank").GetComponent<Text>().text = rankSlotId;
							item.transform.localScale = new Vector2 (1.0f, 1.0f);
							// Naming the row after its label is what lets the Find above locate it
							// for later rewards.
							item.name = rankSlotId;

							// 報酬リストのcontentの取得
							Transform slotContent = item.transform.Find("Scroll View").transform.Find("Viewport").transform.Find("Content").transform;
							//報酬アイテムの作成（重複なしの新規スロット作る）
							addItemSlot(gvgReward, slotContent);
						}
						else{
							// 既に存在していれば順位のスロットを取得
							GameObject rank = parentContent.Find(rankSlotId).gameObject;
							// 報酬リストのcontentの取得
							Transform slotContent = rank.transform.Find("Scroll View").transform.Find("Viewport").transform.Find("Content").transform;

							//報酬アイテムの作成（重複ありで既存のスロットに追加する）
							addItemSlot(gvgReward, slotContent);
						}
					}
					// 非同期処理後は、Closeされている可能性があるため、ローディング画面は消しておく
					waitPanel.Close();
				}
			});
		}
		else if (this.name == "ExpPopup")
		{
			//経験値順のポップアップを表示
			string GvGExpRankPrefabFilePath = "Prefabs/GvG/Common/GvGExpRankPopup";
			GameObject GvGExpRank = Instantiate(Resources.Load(GvGExpRankPrefabFilePath)) as GameObject;

			GvGExpRank.transform.SetParent(panel.transform);
			// The experience popup is stretched only vertically and has no backdrop.
			GvGExpRank.transform.localScale = new Vector2 (1.0f, 1.3f);
			GvGExpRank.transform.localPosition = new Vector2 (0.0f, 0.0f);
		}
	}

	//報酬リストのアイテムスロットを作る
	public static void addItemSlot( GvGReward gvgReward, Transform slotContent )
	{
		// The prefab is named after the enum member, e.g. Busyo loads "Prefabs/GvG/Reward/Busyo".
		string itemPrefabFilePath = "Prefabs/GvG/Reward/" + gvgReward.Grp;
		GameObject item = Instantiate(Resources.Load(itemPrefabFilePath)) as GameObject;
		item.transform.SetParent(slotContent);
		item.transform.localScale = new Vector2 (1.0f, 1.0f);
		
		//報酬記載欄の数量とランクの記載。
		item.transform.Find("Qty").GetComponent<Text>().text = "x " + gvgReward.Qty;

		// 城、資金、石、紹介状以外はランクをそのまま表示する
		Transform rankObj = item.transform.Find("Rank");
		// Shiro, Money and Stone leave the prefab's Rank text unchanged; Syokaijyo gets a message
		// chosen by grade; every other group shows the grade name.
		if (gvgReward.Grp != GvGReward.GrpTyp.Shiro &&
			gvgReward.Grp != GvGReward.GrpTyp.Money &&
			gvgReward.Grp != GvGReward.GrpTyp.Stone &&
			gvgReward.Grp != GvGReward.GrpTyp.Syokaijyo) {
			// Enum ToString gives the member name, e.g. RankTyp.S shows as "S".
			rankObj.GetComponent<Text>().text = gvgReward.Rank.ToString();
		} else {
			if (gvgReward.Grp == GvGReward.GrpTyp.Syokaijyo) {
				// 紹介状はランクに応じた文言を表示
				if (gvgReward.Rank == GvGReward.RankTyp.S) {
					rankObj.GetComponent<Text>().text = Message.GetMessage(183);
				} else if (gvgReward.Rank == GvGReward.RankTyp.A) {
					rankObj.GetComponent<Text>().text = Message.GetMessage(182);
				} else {
					// Any grade other than S or A, including Dummy, uses this message.
					rankObj.GetComponent<Text>().text = Message.GetMessage(181);
				}
			}
		}
	}
}
