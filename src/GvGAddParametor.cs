/*
 * Drives a GvG status-upgrade board and the HP-restore confirmation dialog from one MonoBehaviour
 * placed on many buttons, choosing behaviour by the GameObject's name. Increment buttons (HpAdd,
 * AtkAdd, DfcAdd, SpdAdd, SenpouAdd, SakuAdd) each keep their own pending up count but pile their
 * cost into the shared Confirm instance's need. Confirm then spends that total in Kunkou and sends
 * each raised stat to GvGDataStore. Reset zeroes that shared state and reprices the two
 * level-based stats. ShowHpAddDialog instantiates the confirmation prefab and primes its
 * ConfirmYes and ConfirmNo components, whose clicks save full HP, charge Hyourou or BusyoDama, and
 * report through callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class GvGAddParametor : MonoBehaviour 
{
	public Text Text;
	// 現在のステータス値
	public int now;
	// アップさせる数値
	public int up;
	// 一回アップさせたときに加える数
	public int unit;
	// 必要な金貨
	public int need;
	// HPのとき
	public bool busyoDamaFlg;
	// 強化時に必要なパラメータ（一回ごとにかさむ）
	public int needUnit = 10;

	/// <summary>
	/// Set only by ShowHpAddDialog outside battle; destroyed after a successful restore unless it
	/// is named Panel.
	/// </summary>
	public GameObject PlayerBoard;
	public Slider Slider;
	public Text Minus;
	public GvGPlayer PlayerInfo;

	// 他のボタン
	public GvGAddParametor HpAdd;
	public GvGAddParametor AtkAdd;
	public GvGAddParametor DfcAdd;
	public GvGAddParametor SpdAdd;
	public GvGAddParametor SenpouAdd;
	public GvGAddParametor SakuAdd;
	/// <summary>
	/// Increment buttons add their per-click cost to this instance's need, so the Confirm button
	/// holds the running total it later charges.
	/// </summary>
	public GvGAddParametor Confirm;

	// コールバック
	public delegate void Callback(bool isYes);
	public Callback callback;
	// HP回復の必要量
	public float maxValue; 

	/// <summary>
	/// Runs per button: HpAdd steps by 10 and every other stat by 1; SpdAdd costs 500 per click,
	/// while other stats keep needUnit's inspector or initializer value until Reset or their own
	/// clicks reprice SenpouAdd and SakuAdd.
	/// </summary>
	private void Start() {
		// A scene object named GvGDataStore must exist when this starts, since its player record
		// is read here.
		this.PlayerInfo = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer;
		this.up = 0;
		// HPの場合 
		if(this.name == "HpAdd") {
			this.unit = 10;
			// HP=10per
		}
		else {
			this.unit = 1;
		}
		if(this.name == "SpdAdd") {
			this.needUnit = 500;
		}

	}

	/// <summary>
	/// Sounds come from SEController by index: 4 on refusal, 3 on spending, 1 on cancel or reset, 2
	/// on an accepted increment, and 0 (in ShowHpAddDialog) when the dialog opens.
	/// </summary>
	public void OnClick() {
		Message message = new Message();
		Senpou senpou = new Senpou();
		AudioSource[] audios = GameObject.Find("SEController").GetComponents<AudioSource>();

		if(this.name == "Confirm") {
			// With nothing pending on any stat, the click is refused before any currency is
			// touched.
			if(this.HpAdd.up == 0 && this.AtkAdd.up == 0 && this.DfcAdd.up == 0 && this.SpdAdd.up == 0 && this.SenpouAdd.up == 0 && this.SakuAdd.up == 0) {
				audios[4].Play();
				message.makeMessage(message.getMessage(290));
				return;
			}

			// 軍幣足りているか
			if(this.PlayerInfo.Kunkou >= this.need) {
				audios[3].Play();

				this.PlayerInfo.Kunkou -= this.need;
				// The store receives the cost as a negative change, e.g. need 30 becomes -30; the
				// local Kunkou was already lowered on the line above.
				int changedValue = this.need * -1;
				GvGDataStore.reduceKunkou (PlayerInfo.ObjectId, changedValue);

				// ヘッダーの軍幣の表示を変更
				GameObject.Find("Header").transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = this.PlayerInfo.Kunkou.ToString();

				// HPが上がった時
				if(this.HpAdd.up != 0) {
					GvGDataStore.addHp (PlayerInfo.ObjectId, this.HpAdd.up);
					this.PlayerInfo.HP += HpAdd.up;

					// Max HP is recomputed from the updated PlayerInfo, so HP has to be added on
					// the line above first.
					int maxHp = GvGDataStore.getPlayerMaxHp (this.PlayerInfo);
					GameObject.Find("Header").transform.Find("HP").transform.Find("Max").GetComponent<Text>().text = maxHp.ToString();

					// 計画：ボードの場合は特にもうひとつHpのSliderがある。それを取得して更新する。
					GameObject hpParts = GameObject.Find ("Header").transform.Find ("HP").gameObject;
					hpParts.transform.Find ("HpSlider").GetComponent<Slider>().maxValue = maxHp;
					hpParts.transform.Find ("Max").GetComponent<Text>().text = maxHp.ToString ();
				}
				// 攻撃力が上がった時
				if(this.AtkAdd.up != 0) {
					GvGDataStore.addAtk (PlayerInfo.ObjectId, this.AtkAdd.up);
					this.PlayerInfo.ATK += AtkAdd.up;
				}
				if(this.DfcAdd.up != 0) {
					GvGDataStore.addDfc (PlayerInfo.ObjectId, this.DfcAdd.up);
					this.PlayerInfo.DFC += DfcAdd.up;
				}
				if(this.SpdAdd.up != 0) {
					GvGDataStore.addSpd (PlayerInfo.ObjectId, this.SpdAdd.up);
					this.PlayerInfo.SPD += SpdAdd.up;
				}
				if(this.SenpouAdd.up != 0) {
					GvGDataStore.addSenpouLv (PlayerInfo.ObjectId, this.SenpouAdd.up);
					this.PlayerInfo.SenpouLv += SenpouAdd.up;
				}
				if(this.SakuAdd.up != 0) {
					GvGDataStore.addSakuLv (PlayerInfo.ObjectId, this.SakuAdd.up);
					this.PlayerInfo.SakuLv += SakuAdd.up;
				}

				// Removes the board two levels above the Confirm button once everything is
				// applied.
				Object.Destroy(this.transform.parent.transform.parent.gameObject);
				// ステータス強化の確認ボードに表示する
				message.makeMessage(message.getMessage(296));
				return;
			}
			else {
				audios[4].Play();
				message.makeMessage(message.getMessage(293));
				return;
			}
		}
		else if(this.name == "HpNowAdd") {
			// Outside battle the button's Slider supplies current and maximum HP; in battle the
			// player's HPNow and total HP are used and no slider is passed on.
			if (!AppUtil.isInGvGKassen ()) {
				ShowHpAddDialog (gameObject, this.Slider.value, this.Slider.maxValue, this.Slider);
			} else {
				ShowHpAddDialog (gameObject, this.PlayerInfo.HPNow, this.PlayerInfo.GetTotalHP(), null);
			}
		}
		else if(this.name == "ConfirmYes") {
			audios[3].Play();
			WaitPanel waitPanel = WaitPanel.Show();
			// The saved value is the full max HP, not the missing amount. Local state, headers and
			// currency change only once the server has it; on failure nothing changes and the
			// dialog stays open.
			GvGDataStore.updateHpNow(PlayerInfo.ObjectId, (int)this.maxValue, delegate(NCMB.NCMBException e){
				waitPanel.Close();
				if (e != null) {
					Message.MakeMessage(113); //通信エラーメッセージ
					return;
				}
				// HP回復 
				this.PlayerInfo.HPNow = (int)this.maxValue;

				// 戦陣ヘッダーのHP
				if (!AppUtil.isInGvGKassen ()) {
					// ヘッダーのHP部分を更新する
					GameObject.Find("Header").transform.Find("HP").transform.Find("Value").GetComponent<Text>().text = this.maxValue.ToString ();
					// Both the max and the value become the restored HP, leaving the header bar
					// full.
					Slider headerSlider = GameObject.Find("Header").transform.Find("HP").transform.Find("HpSlider").GetComponent<Slider>();
					headerSlider.maxValue = this.PlayerInfo.HPNow;
					headerSlider.value = this.PlayerInfo.HPNow;
				}

				// 兵糧または武将玉を減らす
				if(this.busyoDamaFlg) {
					// 武将玉を使った場合
					int busyodama = BusyoDama.sub(this.need, true);
					if (!AppUtil.isInGvGKassen ()) {
						GameObject.Find("Header").transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = busyodama.ToString();
					}
				}
				else {
					// 兵糧を使った場合
					int hyourou = Hyourou.sub(this.need, true);
					if (!AppUtil.isInGvGKassen ()) {
						GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourou.ToString();
					}
				}
				// Commits the Hyourou or BusyoDama change to preferences storage.
				PreviewLabs.PlayerPrefs.Flush();

				// 部隊編成画面ボードHPを増やして離れた場合
				if (!AppUtil.isInGvGKassen ()) {
					// A board named Panel is kept; any other parent board from the formation
					// screen is removed.
					if(this.PlayerBoard != null && this.PlayerBoard.name != "Panel") {
						Object.Destroy(this.PlayerBoard.gameObject);
					}
				} 
				// 戦陣に表示されているHPを増やして離れた場合
				else {
					GameObject.Find ("itemList(Clone)/life/lifeText").GetComponent<Text> ().text = string.Format ("{0}/{0}", (int)this.maxValue);
					GameObject buttonGObj = GameObject.Find ("bttnList(Clone)/HpNowAdd").gameObject;
					// The battle HpNowAdd button reads HPNow from its own PlayerInfo reference, so
					// it is set too and its next click sees full HP.
					buttonGObj.GetComponent<GvGAddParametor> ().PlayerInfo.HPNow = (int)this.maxValue;
				}
				// 削除
				Object.Destroy(this.transform.parent.gameObject);
				// メッセージ表示
				message.makeMessage(message.getMessage(295));
				if (this.callback != null) {
					this.callback(true);
				}
            });
		}
		else if(this.name == "ConfirmNo") {
			audios[1].Play();
			Object.Destroy(this.transform.parent.gameObject);
			// Cancelling also resets the Canvas sorting order to 0.
			GameObject.Find("Canvas").GetComponent<Canvas>().sortingOrder = 0;
			if (this.callback != null) {
				this.callback(false);
			}
		}
		// リセット
		else if(this.name == "Reset") {
			audios[1].Play();
			// クリアする
			this.Minus.text = string.Empty;
			// Clears the shared running cost; the up counts below are zeroed to match it.
			this.Confirm.need = 0;
			GameObject board = this.transform.parent.gameObject;
			board.transform.Find("HpAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
			board.transform.Find("AtkAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
			board.transform.Find("DfcAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
			board.transform.Find("SpdAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
			board.transform.Find("SenpouAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
			board.transform.Find("SakuAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
			// For the first four stats the component sits on a same-named child, but for SenpouAdd
			// and SakuAdd it sits on the objects themselves.
			board.transform.Find("HpAdd").transform.Find("HpAdd").GetComponent<GvGAddParametor>().up = 0;
			board.transform.Find("AtkAdd").transform.Find("AtkAdd").GetComponent<GvGAddParametor>().up = 0;
			board.transform.Find("DfcAdd").transform.Find("DfcAdd").GetComponent<GvGAddParametor>().up = 0;
			board.transform.Find("SpdAdd").transform.Find("SpdAdd").GetComponent<GvGAddParametor>().up = 0;
			board.transform.Find("SenpouAdd").GetComponent<GvGAddParametor>().up = 0;
			board.transform.Find("SakuAdd").GetComponent<GvGAddParametor>().up = 0;
			int senpouExp = 0;
			int sakuExp = 0;
			// At level 20 the price stays 0 and shows as -0; otherwise it is the next level's
			// required money divided by 100, e.g. 2500 gives 25.
			if(this.PlayerInfo.SenpouLv != 20) {
				senpouExp = senpou.getSenpouRequiredMoney(this.PlayerInfo.SenpouLv + 1) / 100;
			}
			if(this.PlayerInfo.SakuLv != 20) {
				sakuExp = senpou.getSenpouRequiredMoney(this.PlayerInfo.SakuLv + 1) / 100;
			}
			GameObject senpouBoard = board.transform.Find("SenpouAdd").gameObject;
			senpouBoard.transform.Find("Need").transform.Find("Value").GetComponent<Text>().text = "-" + senpouExp.ToString();
			senpouBoard.GetComponent<GvGAddParametor>().need = senpouExp;
			senpouBoard.GetComponent<GvGAddParametor>().needUnit = senpouExp;
			GameObject saku = board.transform.Find("SakuAdd").gameObject;
			saku.transform.Find("Need").transform.Find("Value").GetComponent<Text>().text = "-" + sakuExp.ToString();
			saku.GetComponent<GvGAddParametor>().need = sakuExp;
			saku.GetComponent<GvGAddParametor>().needUnit = sakuExp;
		}
		// アップさせた分がhaveを超える場合は、upのアップをやめる
		else {
			// An increment is accepted only if it stays within the Slider's remaining room.
			// Example: HpAdd with Slider max 100 and value 80 leaves 20; clicks raise up to 10,
			// then 20, and a third (30) is refused with message 291.
			int tmpUp = this.up + this.unit;
			if(tmpUp <= this.Slider.maxValue - this.Slider.value) {
				// Affordability is checked against the running total across all stats, not against
				// this stat's cost alone.
				int tmpNeed = this.Confirm.need + this.needUnit;
				if(this.PlayerInfo.Kunkou >= tmpNeed) {
					audios[2].Play();
					this.Confirm.need += this.needUnit;
					// 必要な分を表示（足りているか）
					this.Minus.text = "-"+ this.Confirm.need.ToString();
					// アップさせる値を表示
					this.up = tmpUp;
					this.Text.text = "+" + this.up.ToString();
					if(this.name =="SenpouAdd") {
						// Each bought level makes the next click cost the following level's price:
						// at SenpouLv 5 the first click charges level 6's price and sets needUnit
						// to level 7's; once the total would reach 20, needUnit is left unchanged.
						if(this.PlayerInfo.SenpouLv + tmpUp < 20) {
							// 次のレベルの必要軍功を取得
							this.needUnit = senpou.getSenpouRequiredMoney(this.PlayerInfo.SenpouLv + tmpUp + 1) / 100;
							this.transform.Find("Need").transform.Find("Value").GetComponent<Text>().text = "-" + this.needUnit.ToString();
						}
					}
					else if(this.name == "SakuAdd") {
						if(this.PlayerInfo.SakuLv + tmpUp < 20) {
							// 次のレベルの必要軍功を取得
							this.needUnit = senpou.getSenpouRequiredMoney(this.PlayerInfo.SakuLv + tmpUp + 1) / 100;
							this.transform.Find("Need").transform.Find("Value").GetComponent<Text>().text = "-" + this.needUnit.ToString();
						}
					}
				}
				else {
					audios[4].Play();
					message.makeMessage(message.getMessage(293));
				}
			}
			else {
				audios[4].Play();
				message.makeMessage(message.getMessage(291));
			}
		}
		return;
	}

	/*
	 * ステータスHPを増やすボードを表示する
	 * 
	 * @param	 gameObject 最大ステータスを確認できるボードのobj
	 * @param	 value 現在のHP
	 * @param	 maxValue 最大HP
	 * @param 	 slider GvGStIconの場合に使用
	 */
	public static void ShowHpAddDialog(GameObject gameObject, float value, float maxValue, Slider slider, int messageId = -1, Callback callback = null, CloseOneBoard.CallbackCancel callbackCancel = null) {
		AudioSource[] audios = GameObject.Find("SEController").GetComponents<AudioSource>();
		// Compared as exact floats: at full HP no dialog opens.
		if(maxValue == value) {
			// 必要量がゼロのときはボードを開かない
			Message.MakeMessage(292);
			audios[4].Play();
		}
		else {
			// The cost is the missing share of max HP in percent, rounded up: max 350 and value
			// 200 give plusHp 150 and ceil(42.86) = 43.
			int plusHp = (int)maxValue - (int)value;

			int minusHyourou = Mathf.CeilToInt(100 * ((float)plusHp / maxValue));
			// 兵糧を取得
			int myhyourou = Hyourou.get();
			// Hyourou is preferred; BusyoDama is checked for the same amount only when Hyourou
			// falls short, and if both fall short message 66 is shown.
			if(myhyourou >= minusHyourou) {
				audios[0].Play();
				GvGAddParametor.ShowHpAddDialog(gameObject, maxValue, plusHp, minusHyourou, slider, false, messageId, callback, callbackCancel);
			}
			else {
				// 武将玉を取得
				int busyodama = BusyoDama.get ();
				if (busyodama >= minusHyourou) {
					audios [0].Play ();
					GvGAddParametor.ShowHpAddDialog (gameObject, maxValue, plusHp, minusHyourou, slider, true, messageId, callback, callbackCancel);
				} else {
					audios [4].Play ();
					Message.MakeMessage (66); // 兵糧が足りません
				}
			}
		}
	}

	/*
	 * ステータスHPを増やすボードを表示する
	 * 
	 * @param	maxValue 最大HP
	 * @param	plusHp 現在のHPと最大値の差
	 * @param	minusHyourou 減らす兵糧の量
	 * @param	slider スライダー
	 * @param	isBusyoDama 現強化が武将玉のとき=true。兵糧のとき=false
	 */
	private static void ShowHpAddDialog(GameObject gameObject, float maxValue, int plusHp, int minusHyourou, Slider slider, bool isBusyoDama, int messageId = -1, Callback callback = null, CloseOneBoard.CallbackCancel callbackCancel = null) {
		GameObject parent = null;
		// The dialog attaches under Panel when one exists, else under Canvas.
		if(GameObject.Find ("Panel") != null) {
			parent = GameObject.Find ("Panel").gameObject;
		}
		else {
			parent = GameObject.Find ("Canvas").gameObject;
		}

		string resourcePath = "Prefabs/GvG/HpAddConfirm";
		GameObject hpAddConfirmBoard = Instantiate(Resources.Load(resourcePath)) as GameObject;
		hpAddConfirmBoard.transform.SetParent(parent.transform);
		hpAddConfirmBoard.transform.localScale = new Vector3(1f,1f,0f);

		hpAddConfirmBoard.transform.Find("minus").GetComponent<Text>().text = "-" + minusHyourou.ToString();
		hpAddConfirmBoard.transform.Find("plus").GetComponent<Text>().text = "+" + plusHp.ToString() + "人";
		hpAddConfirmBoard.transform.Find("ConfirmYes").GetComponent<GvGAddParametor>().Slider = slider;
		if (isBusyoDama) {
			string busyoDamaPath = "Prefabs/Common/Sprite/busyoDama";
			hpAddConfirmBoard.transform.Find ("NeedItem").GetComponent<Image> ().sprite = Resources.Load (busyoDamaPath, typeof(Sprite)) as Sprite;
			hpAddConfirmBoard.transform.Find ("Text").GetComponent<Text> ().text = Message.GetMessage (294);
		}
		if (messageId != -1) {
			// With BusyoDama payment the id after messageId is shown, replacing the text set for
			// message 294 above.
			messageId += isBusyoDama ? 1 : 0; 
			hpAddConfirmBoard.transform.Find ("Text").GetComponent<Text> ().text = Message.GetMessage (messageId);
		}
		// CloseOneBoardに渡す
		hpAddConfirmBoard.GetComponent<CloseOneBoard>().deleteObj = hpAddConfirmBoard;
		hpAddConfirmBoard.GetComponent<CloseOneBoard>().callback = callbackCancel;

		// GvGAddParametorでボタンに渡す
		GvGAddParametor confirm = hpAddConfirmBoard.transform.Find("ConfirmYes").GetComponent<GvGAddParametor>();
		// これがHP増やしのIcon押された時のものかhpNow増やしのボタン押されたときのものか
		confirm.busyoDamaFlg = isBusyoDama;
		// need and busyoDamaFlg tell ConfirmYes how much of which item to subtract after the save.
		confirm.need = minusHyourou;
		// 必要量全回復
		confirm.maxValue = maxValue;
		confirm.callback = callback;

		if (AppUtil.isInGvGKassen ()) {
			// 直接フィールドからHP増やしを押したとき、大きいボードを中央に表示する
			hpAddConfirmBoard.GetComponent<RectTransform>().localScale = new Vector3(1.3f,1f,0f);
			hpAddConfirmBoard.GetComponent<RectTransform>().localPosition = new Vector2(0f,0f);
		} else {
			// 部隊編成から呼び出すとき
			if(gameObject != null) {
				// PlayerBoard is the third ancestor of the clicked object; with a null gameObject
				// it stays unset.
				confirm.PlayerBoard = gameObject.transform.parent.transform.parent.transform.parent.gameObject;
			}
		}
		GvGAddParametor no = hpAddConfirmBoard.transform.Find("ConfirmNo").GetComponent<GvGAddParametor>();

		// Both buttons share the caller's callback, so it receives true after a saved restore and
		// false on cancel.
		no.callback = callback;
	}
}
