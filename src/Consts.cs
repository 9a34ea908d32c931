/// <summary>
/// Holds shared string values for tags, layers, scene names, object names and a key, as public
/// static fields grouped in nested classes.
/// </summary>
public class Consts
{
	
	public static string TAG_PLAYER = "Player";
	public static string TAG_ENEMY = "Enemy";
	public static string TAG_PLAYER_CHILD = "PlayerChild";
	public static string TAG_ENEMY_CHILD = "EnemyChild";
	public static string TAG_PLAYER_HATA = "PlayerHata";
	public static string TAG_ENEMY_HATA = "EnemyHata";
	public static string TAG_PLAYER_BULLET = "PlayerBullet";
	public static string TAG_ENEMY_BULLET = "EnemyBullet";

	/// <summary>
	/// Layer names reuse the tag strings; the copy is made once at static initialization, so
	/// reassigning a tag field later leaves these unchanged.
	/// </summary>
	public static string LAYER_PLAYER = TAG_PLAYER;
	public static string LAYER_ENEMY = TAG_ENEMY;
	
	public static string ANIME_KENGOU = "Animation/Tabibito/kengou_Battle";
	
	public class Scene
	{
		public static string kaisen = "kaisen";
		public static string gvgKassen = "gvgKassen";
		public static string gvgMain = "gvgMain";
	}
	
	public class Name
	{
		public static string BusyoDtlPlayer = "BusyoDtlPlayer";
		public static string BusyoDtlEnemy = "BusyoDtlEnemy";
		public static string MinHpBar = "MinHpBar";
		public static string shiro = "shiro";
		public static string toride = "toride";
	}

	public static string KEY_LANGID = "langId";
}
