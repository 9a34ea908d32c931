/*
 * Looks up clan data in the daimyo_mst asset by id minus one, so ids start at 1 in row order. The
 * leader's name is found through the row's busyoId and BusyoInfoGet.
 */
using UnityEngine;

/// <summary>
/// 大名の情報。党首はどのシナリオでも同じ。
/// </summary>
public class Daimyo {

	//大名マスター取得
	Entity_daimyo_mst daimyoMst = Resources.Load("Data/daimyo_mst") as Entity_daimyo_mst;

	public static string getClanName(int daimyoId){
		// Static shortcut that reads the language from the saved langId preference and builds a
		// new instance, and with it the asset load, on each call.
		return new Daimyo().getClanName(daimyoId, PreviewLabs.PlayerPrefs.GetInt("langId"));
	}

	public string getClanName(int daimyoId, int langId){
		Entity_daimyo_mst.Param daimyo = daimyoMst.param[daimyoId-1];
		// langId 2 gives the English clan name; any other value gives the Japanese one.
		return (langId == 2) ? daimyo.clanNameEng : daimyo.clanName;
	}

	/**
	 * 党首武将の名前
	 */
	public string getName(int daimyoId, int langId, int scenarioId){
		BusyoInfoGet busyoInfoGet = new BusyoInfoGet();
		return busyoInfoGet.getName(getDaimyoBusyoId(daimyoId, scenarioId), langId);
	}

	//家の色 (0〜255)
	public float getColorR(int daimyoId){
		return daimyoMst.param[daimyoId-1].colorR;
	}

	public float getColorG(int daimyoId){
		return daimyoMst.param[daimyoId-1].colorG;
	}

	public float getColorB(int daimyoId){
		return daimyoMst.param[daimyoId-1].colorB;
	}

	public int getDaimyoBusyoId(int daimyoId, int scenarioId){
		return daimyoMst.param[daimyoId-1].busyoId;
	}
}
