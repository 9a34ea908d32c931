using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 追放の確認ダイアログと投票
/// </summary>
public class GvGTsuihouConfirm
{
	public static void Show(string message, GvGPlayer myGvGPlayer, List<GvGPlayer> listPlayer, GameObject Bouryaku, GvGBouryaku gvgBouryaku, bool isFromMenu = false, bool visibleFlg = false) {
	}

	public static void Vote(GvGBouryaku gvgBouryaku, GvGPlayer myGvGPlayer, bool isAgree) {
	}
}
