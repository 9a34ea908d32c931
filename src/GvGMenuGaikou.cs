/*
 * One script is attached to many buttons, and OnClick picks its behavior by the GameObject's name.
 * The "Gaikou" button instantiates the diplomacy menu prefab and hands each entry button (Kousyou,
 * Doumei, DoumeiHaki) the player and the new menu instance. Those entry buttons run an async
 * record check and then show a message or open a confirmation. The confirm buttons either spend
 * minus Hyourou, award plus Kunkou, insert a record, refresh the menu header and send chat
 * notices, or cast a vote on gvgGaikou when Gaikou is null. The tab buttons recolor and enable map
 * boards from GvGGaikouList.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class GvGMenuGaikou : MonoBehaviour
{
    /// <summary>
    /// On the "Gaikou" button this is the menu prefab to instantiate. On the entry buttons it is
    /// replaced by the instantiated menu, whose header UpdateHeader rewrites. On the confirm
    /// buttons, a non-null value selects the proposing path and null selects the voting path.
    /// </summary>
    public GameObject Gaikou;
    private GvGPlayer myGvGPlayer;
	/// <summary>
	/// Hyourou cost deducted when a confirm button succeeds. This class never assigns it, so it
	/// must be set on the button.
	/// </summary>
	public int minus;
	/// <summary>
	/// Kunkou added to both Kunkou and KunkouAcm on a successful confirm. It is set externally,
	/// like minus.
	/// </summary>
	public int plus;
	/// <summary>
	/// Records read by the KousyouTab and DoumeiTab branches. It is never filled here; with an
	/// empty list the tabs leave every board reset and disabled.
	/// </summary>
	public List<GvGGaikou> GvGGaikouList;
	/// <summary>
	/// Each child of this object must carry GvGMenu, Image and Button components, because ResetMap
	/// and the tab branches call GetComponent on all three without null checks.
	/// </summary>
	public GameObject EnableBoard;
	public GameObject DisableBoard;
	/// <summary>
	/// Existing diplomacy record targeted by the vote paths (DoumeiConfirm, DoumeiHakiConfirm and
	/// the two decline buttons) when Gaikou is null.
	/// </summary>
	private GvGGaikou gvgGaikou;

	/// <summary>
	/// Entry point for code that builds a confirmation dialog from outside. Passing a null gaikou
	/// makes the confirm branches vote on gvgGaikou instead of creating a new record.
	/// </summary>
	public void setInfo(GvGPlayer gvgPlayer, GameObject gaikou, GvGGaikou gvgGaikou)
	{
        myGvGPlayer = gvgPlayer;
		this.Gaikou = gaikou;
		this.gvgGaikou = gvgGaikou;
	}

    public void OnClick()
    {
        // Index 0 is played for navigation, 3 for confirmations and 4 for declines. The
        // SEController object therefore needs at least five AudioSource components.
        AudioSource[] audioSeController = GameObject.Find("SEController").GetComponents<AudioSource>();

		Message msg = new Message();

        // Dispatch depends only on the GameObject name, so renaming a button in the scene or
        // prefab silently disables its branch.
        if (this.name == "Gaikou")
        {
			audioSeController[0].Play();
            ShowGaikouMenu();
        }
		else if (this.name == "Kousyou")
		{
			audioSeController[0].Play();

            // The wait panel is closed first thing in the callback, so it disappears on error, on
            // a blocking record and on success alike.
            WaitPanel waitPanel = WaitPanel.Show();
            // Asks for existing Kousyou records between the player's daimyo and the daimyo
            // currently selected in GvGMenuInfo. Any returned record blocks a new negotiation.
            GvGDataStore.getInstance().getGvGGaikouListForCheck(GvGGaikou.Type.Kousyou, GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId, (e, list) =>
            {
                waitPanel.Close();

                if (e != null)
                {
                    Message.MakeMessage(335);
                }
                else if (list.Count > 0)
                {
                    Message.MakeMessage(392);
                }
                else
                {
                    int _cur = Hyourou.get();
                    // Opening the confirmation needs at least 10 Hyourou, which is checked
                    // separately from minus. For example, 9 shows the Hyourou movie prompt, while
                    // 10 continues.
                    if (_cur >= 10)
                    {

                        // The target daimyo must have at least one player; otherwise message 325
                        // is shown.
                        if (GvGMenuInfo.getInfo().gvgPlayerList.Count > 0)
                        {
                            string path = "Prefabs/GvG/Gaikou/KousyouConfirm";
                            GameObject gaikouConfirm = Instantiate(Resources.Load(path)) as GameObject;
                            gaikouConfirm.transform.SetParent(GameObject.Find("Panel").transform);
                            gaikouConfirm.transform.localScale = new Vector2(1.0f, 1.0f);
                            gaikouConfirm.transform.localPosition = new Vector2(0.0f, 0.0f);

                            string daimyoKamon = "Prefabs/Kamon/MyDaimyoKamon/" + GvGMenuInfo.getInfo().daimyoId.ToString();
                            gaikouConfirm.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(daimyoKamon, typeof(Sprite)) as Sprite;
                            // The Text's existing content serves as the format template, and its
                            // {0} is filled with the target daimyo name.
                            gaikouConfirm.transform.Find("Text").GetComponent<Text>().text = string.Format(gaikouConfirm.transform.Find("Text").GetComponent<Text>().text, GvGMenuInfo.getInfo().daimyoName);

                            // The nested KousyouConfirm button receives the player and the menu
                            // instance here, because its branch uses both.
                            GvGMenuGaikou gvgmenu = gaikouConfirm.transform.Find("KousyouConfirm").GetComponent<GvGMenuGaikou>();
                            gvgmenu.myGvGPlayer = myGvGPlayer;
                            gvgmenu.Gaikou = this.Gaikou;
                        }
                        else
                        {
                            msg.makeMessage(msg.getMessage(325));
                        }
                    }
                    else
                    {

                        Message.HyourouMovieMessage(true);
                    }
                }
            });
        }
		else if (this.name == "KousyouConfirm")
		{
			audioSeController[3].Play();
			// Subtracts minus with no check of its own and relies on the 10-Hyourou gate in the
			// Kousyou branch. For example, 30 with minus 10 stores 20.
			int _cur = Hyourou.get();
			_cur -= minus;
			Hyourou.set(_cur);
			// Kunkou is updated on the server through addKunkou and also on the local player
			// object, so UpdateHeader shows the new value without refetching.
			GvGDataStore.addKunkou(myGvGPlayer.ObjectId, plus);
			myGvGPlayer.Kunkou += plus;
			myGvGPlayer.KunkouAcm += plus;
			GvGDataStore.InsertGaikouAsync(myGvGPlayer.UserId, GvGGaikou.Type.Kousyou, myGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId);

			string msgstr = string.Format(msg.getMessage(326), GvGMenuInfo.getInfo().daimyoName);
            msg.makeMessage(msgstr);

			// Only the confirmation dialog is destroyed. Gaikou still points at the menu, so the
			// header refresh that follows works.
			Destroy(this.transform.parent.gameObject);
			UpdateHeader(Gaikou, myGvGPlayer);
			GvGController.UpdateHyourouAndBusyoDama(myGvGPlayer);

            //ChatMessageSend
            string chatMessage = string.Format(Message.GetMessage(416), Daimyo.getClanName(myGvGPlayer.GvGDaimyoId), myGvGPlayer.UserName, Daimyo.getClanName(GvGMenuInfo.getInfo().daimyoId));
            // The same notice is sent twice, once with channel -1 and once with the target
            // daimyo's id.
            ChatController.SendNotifyMessage(chatMessage, -1);
            ChatController.SendNotifyMessage(chatMessage, GvGMenuInfo.getInfo().daimyoId);
		}
		else if (this.name == "Doumei")
		{
            audioSeController[0].Play();

            WaitPanel waitPanel = WaitPanel.Show();

            GvGDataStore.getInstance().getGvGGaikouListForCheck(GvGGaikou.Type.Doumei, GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId, (e, list) =>
            {
                waitPanel.Close();

                if (e != null)
                {
                    Message.MakeMessage(335);
                }
                else if (list.Count > 0)
                {
                    // Only the first returned record is inspected. An active alliance gives 394; a
                    // pending record gives 391 or 393 depending on which side proposed it.
                    if (list[0].IsDoumei)
                    {
                        Message.MakeMessage(394);
                    }
                    else if (list[0].FromGvGDaimyoId == GvGMenuInfo.getInfo().daimyoId)
                    {
                        // ⇒今、同盟話中だその下交を開き、同盟してください（古いデータ、今は起きない）
                        Message.MakeMessage(391);
                    }
                    else
                    {
                        // ⇒同盟交渉進行中ですので、処理できません（今、自分は誰でも同盟交渉をし）
                        Message.MakeMessage(393);
                    }


                }

                else
                {

                    // Sending a proposal needs no Hyourou check at this point. The dialog gets the
                    // menu instance as a non-null Gaikou, the current gvgGaikou, and true.
                    string msgstr = string.Format(Message.GetMessage(357), GvGMenuInfo.getInfo().daimyoName);
                    GvGDoumeiConfirm.Show(msgstr, myGvGPlayer, GvGMenuInfo.getInfo().gvgPlayerList, Gaikou, gvgGaikou, true);
                }
            });
		}
        else if (this.name == "DoumeiHaki")
        {
            audioSeController[0].Play();

            WaitPanel waitPanel = WaitPanel.Show();

            GvGDataStore.getInstance().getGvGGaikouListForCheck(GvGGaikou.Type.Doumei, GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId, (e, list) =>
             {
                waitPanel.Close();
                     
                if (e != null)
                {
                    Message.MakeMessage(335);
                }
                else if (list.Count > 0)
                {
                    // A break is possible only when the first Doumei record is an active alliance.
                    // Both a pending record and no record give message 453.
                    if (list[0].IsDoumei)
                    {
                        // A second query looks for Doumeihaki records. The wait panel is already
                        // closed, so none is shown while it runs.
                        GvGDataStore.getInstance().getGvGGaikouListForCheck(GvGGaikou.Type.Doumeihaki, GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId, (eHaki, listHaki) =>
                        {
                            if (eHaki != null)
                            {
                                Message.MakeMessage(335);
                            }
                            else
                            {
                                // flgHaki becomes true when any returned break record was issued
                                // by the player's own daimyo. That record blocks a new break with
                                // message 454.
                                bool flgHaki = false;
                                foreach(GvGGaikou gaikouHaki in listHaki)
                                {
                                    if (gaikouHaki.FromGvGDaimyoId == GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId)
                                    {
                                        flgHaki = true;
                                        break;
                                    }
                                }

                                if(flgHaki)
                                {
                                    // ⇒今、あなたは別の家同盟破棄進行中ですので、処理できません
                                    Message.MakeMessage(454);
                                }
                                else
                                {
                                    string msgstr = string.Format(Message.GetMessage(455), GvGMenuInfo.getInfo().daimyoName);
                                    GvGDoumeiHakiConfirm.Show(msgstr, myGvGPlayer, GvGMenuInfo.getInfo().gvgPlayerList, Gaikou, gvgGaikou, true);
                                }
                            }
                        });
                    }
                    else
                    {
                        Message.MakeMessage(453);
                    }
                }

                else
                {
                    Message.MakeMessage(453);
                }
            });
        }
		else if (this.name == "DoumeiConfirm")
		{
			audioSeController[3].Play();

			// A non-null Gaikou means the dialog was opened from the menu and sends a new
			// proposal. A null Gaikou means the player is answering someone else's proposal, so a
			// yes vote is cast on gvgGaikou.
			if (this.Gaikou != null)
			{
                // Unlike the Kousyou confirm path, this uses Hyourou.sub directly, and the amount
                // is minus.
                Hyourou.sub(minus);
				GvGDataStore.addKunkou(myGvGPlayer.ObjectId, plus);
				myGvGPlayer.Kunkou += plus;
				myGvGPlayer.KunkouAcm += plus;
				GvGDataStore.InsertGaikouAsync(myGvGPlayer.UserId, GvGGaikou.Type.Doumei, myGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId);

                string msgstr = string.Format(msg.getMessage(327), GvGMenuInfo.getInfo().daimyoName);
                msg.makeMessage(msgstr);
                UpdateHeader(Gaikou, myGvGPlayer);
                GvGController.UpdateHyourouAndBusyoDama(myGvGPlayer);
                
                //下交コンテンツメニューの非表示
                GameObject.Find("Gaikou(Clone)/ScrollView/Content/Doumei").SetActive(false);

                //ChatMessageSend
                string chatMessage = string.Format(Message.GetMessage(417), Daimyo.getClanName(myGvGPlayer.GvGDaimyoId), myGvGPlayer.UserName, Daimyo.getClanName(GvGMenuInfo.getInfo().daimyoId));
                ChatController.SendNotifyMessage(chatMessage, -1);
                ChatController.SendNotifyMessage(chatMessage, GvGMenuInfo.getInfo().daimyoId);

            }
            else
			{
				GvGDoumeiConfirm.Vote(gvgGaikou, myGvGPlayer, true);
			}
			
			// The dialog is destroyed on both the proposing path and the voting path.
			Destroy(this.transform.parent.gameObject);
		}
        else if (this.name == "DoumeiHakiConfirm")
        {
            audioSeController[3].Play();

            if (this.Gaikou != null)
            {
                // show waitPanel
                WaitPanel waitPanel = WaitPanel.Show();

                // The total accumulated Kunkou of the player's daimyo is fetched first and stored
                // with the new Doumeihaki record.
                GvGDataStore.getTotalKunkouAcm(GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId, (e, total) =>
                {
                    if (e != null)
                    {
                        // On error no Hyourou, Kunkou or record changes are made, and only a
                        // message is shown.
                        msg.makeMessage(335);
                    }
                    else
                    {

                        Hyourou.sub(minus);
                        GvGDataStore.addKunkou(myGvGPlayer.ObjectId, plus);
                        myGvGPlayer.Kunkou += plus;
                        myGvGPlayer.KunkouAcm += plus;
                        GvGDataStore.InsertGaikouAsync(myGvGPlayer.UserId, GvGGaikou.Type.Doumeihaki, myGvGPlayer.GvGDaimyoId, GvGMenuInfo.getInfo().daimyoId, total);

                        string msgstr = string.Format(msg.getMessage(456), GvGMenuInfo.getInfo().daimyoName);
                        msg.makeMessage(msgstr);
                        UpdateHeader(Gaikou, myGvGPlayer);
                        GvGController.UpdateHyourouAndBusyoDama(myGvGPlayer);

                        //下交コンテンツメニューの非表示
                        GameObject.Find("Gaikou(Clone)/ScrollView/Content/DoumeiHaki").SetActive(false);

                        //ChatMessageSend
                        string chatMessage = string.Format(Message.GetMessage(457), myGvGPlayer.UserName, Daimyo.getClanName(GvGMenuInfo.getInfo().daimyoId));
                        ChatController.SendNotifyMessage(chatMessage, -1);
                        // The target daimyo's channel receives message 457 formatted with
                        // different arguments: the player's clan name with "家" appended, and "当",
                        // in place of the user name and the target clan.
                        string chatMessageRev = string.Format(Message.GetMessage(457), Daimyo.getClanName(myGvGPlayer.GvGDaimyoId) + "家", "当");
                        ChatController.SendNotifyMessage(chatMessageRev, GvGMenuInfo.getInfo().daimyoId);
                    }

                    // close waitPanel
                    waitPanel.Close();
                });
            }
            else
            {
                GvGDoumeiHakiConfirm.Vote(gvgGaikou, myGvGPlayer, true);
            }

            // The dialog is destroyed right after the request starts, without waiting for the
            // callback above.
            Destroy(this.transform.parent.gameObject);
        }
        else if (this.name == "DoumeiHakiConfirmNo")
        {
            audioSeController[4].Play();
            // A decline records a false vote on gvgGaikou, then closes the dialog.
            GvGDoumeiHakiConfirm.Vote(gvgGaikou, myGvGPlayer, false);

            Destroy(this.transform.parent.gameObject);

        }
        else if (this.name == "DoumeiConfirmNo")
        {
            audioSeController[4].Play();

            GvGDoumeiConfirm.Vote(gvgGaikou, myGvGPlayer, false);

            Destroy(this.transform.parent.gameObject);
        }
        else if (this.name == "KousyouTab")
        {
            audioSeController[0].Play();

            // Highlights this tab and resets its sibling tabs.
            tabButtonColor(this.transform.parent.gameObject, this.name);

            // Every board is first reset to white and disabled, so afterwards only boards matching
            // a record are clickable.
            ResetMap();
			int daimyoId = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer.GvGDaimyoId;
			Color defaultColor = new Color(255 / 255f, 255 / 255f, 255 / 255f, 1f);
			Color kousyouColor = new Color(100 / 255f, 130 / 255f, 255 / 255f, 1f);

			foreach (GvGGaikou gvgGaikou in GvGGaikouList)
			{
				foreach (Transform board in EnableBoard.transform)
				{
					// A board matches when its daimyo is the other party of a record that involves
					// the player's daimyo in either direction. For example, with my id 3, a record
					// From 3 To 7 lights board 7, and a record From 7 To 3 lights it too. Records
					// of any type in the list are used.
					if (((board.GetComponent<GvGMenu>().gvgDaimyoId == gvgGaikou.ToGvGDaimyoId) && daimyoId == gvgGaikou.FromGvGDaimyoId) ||
						((board.GetComponent<GvGMenu>().gvgDaimyoId == gvgGaikou.FromGvGDaimyoId) && daimyoId == gvgGaikou.ToGvGDaimyoId)) 
					{
						board.GetComponent<Image>().color = kousyouColor;
						board.GetComponent<GvGMenu>().gvgGaikou = gvgGaikou;
						board.GetComponent<GvGMenu>().isKousyoTabFlg = true;
						board.GetComponent<Button>().enabled = true;
					}
				}
			}
        }
        else if (this.name == "DoumeiTab")
        {
            audioSeController[0].Play();

            tabButtonColor(this.transform.parent.gameObject, this.name);
            ResetMap();
            Color defaultColor = new Color(255 / 255f, 255 / 255f, 255 / 255f, 1f);
			Color doumeiColor = new Color(255 / 255f, 255 / 255f, 0 / 255f, 1f);
			Color kousyouColor = new Color(100 / 255f, 130 / 255f, 255 / 255f, 1f);

			GvGPlayer myGvGPlayer = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer;
			foreach (GvGGaikou gvgGaikou in GvGGaikouList)
			{
				// Outgoing records color the target's board and incoming records color the
				// sender's board. An active alliance (IsDoumei) is drawn in the blue kousyouColor;
				// a pending one is drawn yellow.
				if (gvgGaikou.FromGvGDaimyoId == myGvGPlayer.GvGDaimyoId)
				{
					foreach (Transform board in EnableBoard.transform)
					{
						if (board.GetComponent<GvGMenu>().gvgDaimyoId == gvgGaikou.ToGvGDaimyoId)
						{
							if (gvgGaikou.IsDoumei)
							{
								board.GetComponent<Image>().color = kousyouColor;
								board.GetComponent<GvGMenu>().gvgGaikou = gvgGaikou;
								board.GetComponent<GvGMenu>().isKousyoTabFlg = false;
								board.GetComponent<Button>().enabled = true;
							}else{
                                board.GetComponent<Image>().color = doumeiColor;
                                board.GetComponent<Button>().enabled = true;
                                board.GetComponent<GvGMenu>().isKousyoTabFlg = false;
                                board.GetComponent<GvGMenu>().gvgGaikou = gvgGaikou;
								// The board's name is changed for pending alliances. ResetMap
								// restores only color and the button, so the new name persists
								// across tab switches.
								board.name = "SubDoumeiSlot";
							}
						}
					}
				}
				else if (gvgGaikou.ToGvGDaimyoId == myGvGPlayer.GvGDaimyoId)
				{
					foreach (Transform board in EnableBoard.transform)
					{
						if (board.GetComponent<GvGMenu>().gvgDaimyoId == gvgGaikou.FromGvGDaimyoId)
						{
							if (gvgGaikou.IsDoumei)
							{
								board.GetComponent<Image>().color = kousyouColor;
								board.GetComponent<GvGMenu>().gvgGaikou = gvgGaikou;
								board.GetComponent<GvGMenu>().isKousyoTabFlg = false;
								board.GetComponent<Button>().enabled = true;
							}else{
                                board.GetComponent<Image>().color = doumeiColor;
                                board.GetComponent<Button>().enabled = true;
								board.GetComponent<GvGMenu>().gvgGaikou = gvgGaikou;
                                board.GetComponent<GvGMenu>().isKousyoTabFlg = false;
                                board.name = "SubDoumeiSlot";
							}
						}
					}
				}
			}
        }
    }

    /// <summary>
    /// The board must contain Kunkou, Hyourou and BusyoDama children, each with a Value Text.
    /// Kunkou comes from the passed player, while Hyourou and BusyoDama are read fresh, with
    /// Hyourou shown out of 100.
    /// </summary>
    private void UpdateHeader(GameObject board, GvGPlayer myGvGPlayer)
    {
        board.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = myGvGPlayer.Kunkou.ToString();
        int _cur = Hyourou.get();
        board.transform.Find("Hyourou").transform.Find("Value").GetComponent<Text>().text = _cur.ToString() + "/100";
        int _busyo = BusyoDama.get();
        board.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = _busyo.ToString();
    }

	/// <summary>
	/// Every child of UpperView must have an Image and a "Text" child. The child named
	/// pushButtonName gets dark brown with light text, and all other children get white with yellow
	/// text.
	/// </summary>
	public static void tabButtonColor(GameObject UpperView, string pushButtonName) {
		Color pushColor = new Color(118 / 255f, 103 / 255f, 16 / 255f, 1f);
		Color pushTextColor = new Color(219 / 255f, 219 / 255f, 212 / 255f, 200 / 255f);
		Color whiteColor = new Color(255 / 255f, 255 / 255f, 255 / 255f, 1f);
		Color whiteTextColor = new Color(255 / 255f, 255 / 255f, 0 / 255f, 200 / 255f);

		foreach (Transform tabButton in UpperView.transform)
		{
			if (tabButton.name == pushButtonName)
			{
				tabButton.GetComponent<Image>().color = pushColor;
				tabButton.transform.Find("Text").GetComponent<Text>().color = pushTextColor;
			}
			else
			{
				tabButton.GetComponent<Image>().color = whiteColor;
				tabButton.transform.Find("Text").GetComponent<Text>().color = whiteTextColor;
			}
		}
	}

    /// <summary>
    /// Restores every board under EnableBoard to white and disables its Button. Board names and
    /// GvGMenu fields are left unchanged.
    /// </summary>
    private void ResetMap()
    {
        Color defaultColor = new Color(255 / 255f, 255 / 255f, 255 / 255f, 1f);

        foreach (Transform board in EnableBoard.transform)
        {
            board.GetComponent<Image>().color = defaultColor;
            board.GetComponent<Button>().enabled = false;
        }
    }
    /// <summary>
    /// 下交メニューを表示する
    /// </summary>
    private void ShowGaikouMenu()
    {
		// The menu is parented to the scene object named "Panel" and stretched to 1.3 vertically.
		GameObject parentObject = Instantiate<GameObject>(this.Gaikou);
		parentObject.transform.SetParent(GameObject.Find("Panel").transform);
		parentObject.transform.localScale = new Vector2(1.0f,1.3f);
		parentObject.transform.localPosition = new Vector2(0.0f,0.0f);
		GameObject.Find("Canvas").GetComponent<Canvas>().sortingLayerName = "UI";

		string daimyoKamon = "Prefabs/Kamon/MyDaimyoKamon/" + GvGMenuInfo.getInfo().daimyoId.ToString();
        parentObject.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(daimyoKamon, typeof(Sprite)) as Sprite;
        parentObject.transform.Find("DaimyoKuni").GetComponent<Text>().text = GvGMenuInfo.getInfo().daimyoName + "家";

		GameObject Content = parentObject.transform.Find("ScrollView").transform.Find("Content").gameObject;

        GvGDataStore gvD = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        // Overwrites myGvGPlayer with the data store's current player before the header and child
        // buttons are set up.
        myGvGPlayer = gvD.MyGvGPlayer;

		// header 
		UpdateHeader(parentObject, myGvGPlayer);

		// 交渉イベント用スクリプトに必要な情報の受け渡し
		GameObject Kousyou = Content.transform.Find("Kousyou").gameObject;
		// Each entry button gets this menu instance as its Gaikou, so its confirmation later
		// refreshes this menu's header.
		Kousyou.GetComponent<GvGMenuGaikou>().myGvGPlayer = myGvGPlayer;
		Kousyou.GetComponent<GvGMenuGaikou>().Gaikou = parentObject;

		// 同盟イベント用スクリプトに必要な情報の受け渡し
		GameObject Doumei = Content.transform.Find("Doumei").gameObject;
        Doumei.GetComponent<GvGMenuGaikou>().myGvGPlayer = myGvGPlayer;
		Doumei.GetComponent<GvGMenuGaikou>().Gaikou = parentObject;

        // 同盟破棄イベント用スクリプトに必要な情報の受け渡し
        GameObject DoumeiHaki = Content.transform.Find("DoumeiHaki").gameObject;
        DoumeiHaki.GetComponent<GvGMenuGaikou>().myGvGPlayer = myGvGPlayer;
        DoumeiHaki.GetComponent<GvGMenuGaikou>().Gaikou = parentObject;

    }
}
