/*
 * Opens a profile board for one GvG ranker when `OnClick` runs, filling it from `gvgPlayer`. It
 * plays a sound, adds a touch backdrop, and instantiates the board under "Panel". It then sets the
 * kamon sprite, a busyo unit image, name, troop type, rank, merit and stats. Lookups come from
 * `BusyoInfoGet`, `GvGRank`, `Message`, the `senpou_mst` asset and `Saku`. Labels and the senpou
 * description follow the `langId` preference, and the senpou text gets level-specific numbers
 * substituted into its placeholders.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 大名メニュー画面
/// </summary>
public class GvGMenuDaimyo : MonoBehaviour {

	/// <summary>
	/// Must be assigned before `OnClick`; every displayed value is read from it.
	/// </summary>
	public GvGPlayer gvgPlayer;    //GVGランカー情報

	public void OnClick () {
		//SE
		AudioSource[] audioSources = GameObject.Find ("SEController").GetComponents<AudioSource>();
		// Plays only the first `AudioSource` found on the object named "SEController".
		audioSources[0].Play();

		// The backdrop is created before the board, so it is the earlier sibling under "Panel" and
		// Unity UI draws it behind the board.
		GameObject Back = Instantiate(Resources.Load("Prefabs/Common/TouchBackForOne")) as GameObject;
		Back.transform.parent = GameObject.Find ("Panel").transform;
		Back.transform.localScale = new Vector2 (1f, 1f);
		Back.transform.localPosition = new Vector2 (0, 0);

		//枠の準備
		GameObject sampleObj = Instantiate(Resources.Load("Prefabs/GvG/Daimyo/GvGPlayerBoard")) as GameObject;
		sampleObj.transform.parent = GameObject.Find ("Panel").transform;
		sampleObj.transform.localScale = new Vector2 (1, 1.25f);
		sampleObj.transform.localPosition = new Vector2 (0, 0);
		// Hands the board to the backdrop's `CloseOneBoard` so both are tied together for closing.
		Back.GetComponent<CloseOneBoard>().deleteObj = sampleObj;

		GameObject daimyoChild = sampleObj.transform.Find ("kamon").gameObject;

		// The kamon sprite is chosen by daimyo id; for example, id 5 loads
		// "Prefabs/Kamon/MyDaimyoKamon/5".
		string path = "Prefabs/Kamon/MyDaimyoKamon/" + gvgPlayer.GvGDaimyoId.ToString();
		daimyoChild.GetComponent<Image>().sprite = Resources.Load(path, typeof(Sprite)) as Sprite;

		//武将のイメージを表示
		GameObject busyoIllustration = Instantiate (Resources.Load ("Prefabs/Player/Unit/BusyoUnit")) as GameObject;

		busyoIllustration.name = gvgPlayer.GvGBusyoId.ToString();
		busyoIllustration.transform.SetParent (sampleObj.transform);
		// Scale 7 applies on top of the 40×40 `sizeDelta` set below.
		busyoIllustration.transform.localScale = new Vector2 (7f, 7f);
		//ドラック停止
		busyoIllustration.GetComponent<DragHandler> ().enabled = false;
		//サイズ設定
		RectTransform busyoRect = busyoIllustration.GetComponent<RectTransform> ();
		busyoRect.anchoredPosition3D = new Vector3 (180, 370, 0);
		busyoRect.sizeDelta = new Vector2 (40, 40);
		//foot Text 非表示
		busyoIllustration.transform.Find ("Text").GetComponent<Text> ().enabled = false;

		BusyoInfoGet busyolist = new BusyoInfoGet ();

		//日本語:0,英語:2,中国語簡体:3
		int langId;
		// Values handled below are 2 (English) and 3 (Simplified Chinese); any other value falls
		// through to the Japanese text.
		langId = PreviewLabs.PlayerPrefs.GetInt ("langId");

		// Name部分
		sampleObj.transform.Find ("Name").GetComponent<Text> ().text = gvgPlayer.UserName;

		//兵種
		string HeisyuValue = busyolist.getHeisyu (gvgPlayer.GvGBusyoId);
		string kanzi = string.Empty;
		Message mess = new Message();

		// Maps the troop code to a localized label by message id; an unrecognized code leaves
		// `kanzi` empty, so the Heisyu text is blank.
		if(HeisyuValue == "YR"){
			kanzi = mess.getMessage(56,langId);	//"弓"
		}else if(HeisyuValue == "KB"){
			kanzi = mess.getMessage(55,langId);	//"鉄砲"
		}else if(HeisyuValue == "YM"){
			kanzi = mess.getMessage(58,langId);	//"槍"
		}else if(HeisyuValue == "TP"){
			kanzi = mess.getMessage(57,langId);	//"騎馬"
		}

		//ランク部分
		GvGRank gvgRank = new GvGRank ();
		// The rank label is found in two steps: accumulated merit gives a rank id, and that id
		// gives the rank text.
		sampleObj.transform.Find ("Rank").GetComponent<Text>().text = gvgRank.getRank (gvgRank.getRankId (gvgPlayer.KunkouAcm));
		sampleObj.transform.Find ("Heisyu").GetComponent<Text> ().text = kanzi;
		sampleObj.transform.Find ("Kunkou").GetComponent<Text> ().text = gvgPlayer.KunkouAcm.ToString();

		// パラメータ説明
		sampleObj.transform.Find ("HP").GetComponent<Text> ().text = gvgPlayer.HP.ToString();
		sampleObj.transform.Find ("ATK").GetComponent<Text> ().text = gvgPlayer.ATK.ToString();
		sampleObj.transform.Find ("DFC").GetComponent<Text> ().text = gvgPlayer.DFC.ToString();
		sampleObj.transform.Find ("SPD").GetComponent<Text> ().text = gvgPlayer.SPD.ToString();
		//部下を入れた合計体力
		int HponPlus = gvgRank.getTotalChildHp(gvgPlayer.RankId,gvgPlayer.HP);
		// Displayed total HP is the busyo's own HP plus the subordinates' HP that
		// `getTotalChildHp` derives from `RankId` and `HP`.
		int HpAll = gvgPlayer.HP + HponPlus;
		sampleObj.transform.Find ("TotalHP").GetComponent<Text> ().text = HpAll.ToString();

		// 戦法部分のコードを追加
		//戦法の処理
		Entity_senpou_mst entityS = Resources.Load ("Data/senpou_mst") as Entity_senpou_mst;
		int senpouId = busyolist.getSenpouId (gvgPlayer.GvGBusyoId);

		//日本語:0,英語:2,中国語簡体:3
		if(langId == 2){
			// Senpou ids start at 1 and `param` is zero-based, so id 1 reads `param[0]`.
			sampleObj.transform.Find ("SenpouValue").GetComponent<Text> ().text = entityS.param [senpouId-1].nameEng;
		}else if(langId == 3){
			sampleObj.transform.Find ("SenpouValue").GetComponent<Text> ().text = entityS.param [senpouId-1].nameSChn;
		}else{
			sampleObj.transform.Find ("SenpouValue").GetComponent<Text> ().text = entityS.param [senpouId-1].name;
		}

		object senpouParam = entityS.param[senpouId-1];
		System.Type type = senpouParam.GetType (); // 型定義から、フィールドを参照する。
		// Picks the per-level field by name; for example, `SenpouLv` 3 reads the public field
		// "lv3" through reflection and casts it to int.
		string fieldName = "lv" + gvgPlayer.SenpouLv;
		FieldInfo field = type.GetField(fieldName);
		int senpouKanzi = (int)field.GetValue(senpouParam);

		// These three values, along with the level value, are the numbers inserted into the
		// description placeholders below.
		int senpouEach = (int)entityS.param[senpouId-1].each;
		int senpouRatio = (int)entityS.param[senpouId-1].ratio;
		int senpouTerm = (int)entityS.param[senpouId-1].term;

		string senpouEng = entityS.param[senpouId-1].effectionEng;
		string senpouSChn = entityS.param[senpouId-1].effectionSChn;
		string senpouWAKA = entityS.param[senpouId-1].effection;

		string senpou = string.Empty;

		if(langId == 2){
			senpou = senpouEng;
		}else if(langId == 3){
			senpou = senpouSChn;
		}else{
			senpou = senpouWAKA;
		}

		// English text uses the tokens ABC, DEF, GHI and JKL; the other languages use the single
		// letters A to D.
		if(langId == 2){
			senpou = senpou.Replace("ABC", senpouKanzi.ToString());
			senpou = senpou.Replace("DEF", senpouEach.ToString());
			senpou = senpou.Replace("GHI", senpouRatio.ToString());
			senpou = senpou.Replace("JKL", senpouTerm.ToString());
		}else{
			// Replacements run in order A, B, C, D. The inserted values are digits, so later
			// replacements do not touch them; for example, "A" with level value 30 becomes "30".
			senpou = senpou.Replace("A", senpouKanzi.ToString());
			senpou = senpou.Replace("B", senpouEach.ToString());
			senpou = senpou.Replace("C", senpouRatio.ToString());
			senpou = senpou.Replace("D", senpouTerm.ToString());
		}

		// This label is found by name across the whole scene, not under `sampleObj`.
		GameObject.Find ("SenpouExpValue").GetComponent<Text> ().text = senpou;

		// 戦法レベルの表示
		sampleObj.transform.Find ("SenpouLv").GetComponent<Text> ().text = "Lv "+ gvgPlayer.SenpouLv;

		// 策部分のコードを追加
		//策を処理
		Saku saku = new Saku();
		List<string> sakulist = new List<string>();
		// `getSakuInfo` returns a string list. Element 0 names the saku prefab, and element 2 is
		// later shown as the remaining owned count.
		sakulist = saku.getSakuInfo(gvgPlayer.GvGBusyoId, gvgPlayer.SakuLv);

		// For example, a first element of "3" loads "Prefabs/Saku/saku3".
		string spath = "Prefabs/Saku/saku" + sakulist[0];
		GameObject sakuChild = Instantiate(Resources.Load(spath)) as GameObject;
		sakuChild.transform.SetParent (sampleObj.transform);
		sakuChild.transform.localScale = new Vector2 (0.55f, 0.55f);
		//シナリオ画面移動のボタン非表示
		sakuChild.GetComponent<Button> ().enabled = false;

		RectTransform rt = sakuChild.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(-215f, -215f);

		// 所有残り個数を表示
		sampleObj.transform.Find ("SakuExp").transform.Find ("SakuExpValue").GetComponent<Text> ().text = sakulist[2];

		// 策レベルの表示
		sampleObj.transform.Find ("SakuLv").GetComponent<Text> ().text = "Lv "+ gvgPlayer.SakuLv;

		//Lvテキストを最後の子要素に移動して前面に表示する
		sampleObj.transform.Find("SakuLv").transform.SetAsLastSibling();
	}
}
