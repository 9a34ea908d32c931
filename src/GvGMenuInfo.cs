/*
 * Holds kuni, daimyo and player data for the menu; getInfo finds it through the object named
 * GvGMenu(Clone).
 */
using UnityEngine;
using System.Collections.Generic;

/* 城主同盟メニューの下位情報データ */
public class GvGMenuInfo : MonoBehaviour {
	public int kuniId;
	public string kuniName;
	public int daimyoId;
	public string daimyoName;
	public bool myDaimyoFlg;
	public List<GvGPlayer> gvgPlayerList;
	
	public static GvGMenuInfo getInfo(){
		return GameObject.Find("GvGMenu(Clone)").GetComponent<GvGMenuInfo>();
	}
}
