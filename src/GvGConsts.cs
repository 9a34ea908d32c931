/*
 * Shared game constants: system-info key names, kunkou amounts, busyo parameter increments, a
 * random coefficient range, and enums for object types, weather, seasons, map specials, saku and
 * entry status, plus a debug flag.
 */
using UnityEngine;

public class GvGConsts {


	public static string PhotonSettingVersion = "1.0";

	//システム情報のキー
	public class Key
	{
		public static string yearSeason = "yearSeasonGvG";
		public static string newEntryUserGvG = "newEntryUserGvG";
	}

	public class Kunkou
	{
		public static int normal = 5;
		public static int shiro = 30;
		public static int toride = 5;
		public static int soudaisyo = 30;
	}

	public class BusyoParam
	{
		public class AddUnit
		{
			public static int hp = 10;
			public static int normal = 1;
		}
		public class UseKunkou
		{
			public static int hp = 10;
			public static int atk = 10;
			public static int dfc = 10;
			public static int spd = 500;
			public static int senpouLv = 25;
			public static int sakuLv = 25;
		}
	}

	// 同盟と三銭 武将ダマの係数
	public class DoumeiSansenBusyoDama
	{
		public static int min = 1;
		public static int max = 10;
		/// <summary>
		/// Random.Range with int arguments excludes its upper bound, so max + 1 makes the result
		/// run from 1 to 10 inclusive.
		/// </summary>
		public static int getRandomNum() { return UnityEngine.Random.Range(min, max + 1); }
	}

	public enum OBJTYPE
	{
		BUSYO,
		KENGOU,
		GOKUI,
	}

	//天候
	public enum Weather
	{
		/// <summary>
		/// Numbering starts at 1, so 0 matches no Weather member.
		/// </summary>
		SUNNY = 1,
		RAIN,
		SNOW,
	}

	//季節 (yearSeasonGvG の季節番号)
	public enum Season
	{
		SPRING = 1,
		SUMMER,
		AUTUMN,
		WINTER,
	}

	//合戦マップの特殊オブジェクト (0はなし)
	public enum MapSpecial
	{
		TRAIN = 1,
		TRAIN2,
	}

	//策ID
	public enum Saku
	{
		TANTAN = 1,
		REN,
		HUKUHEI,
		HIYA,
		YOUHEI,
	}

	//新規エントリー
	public enum NewEntryStatus
	{
		done = 1,
	}

	//デバッグフラグ
	public static bool isDebugMovableBusyoPlayer = false;

	public GvGConsts()
	{
	}
}
