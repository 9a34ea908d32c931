/// <summary>
/// 部隊生成のオプション。
/// </summary>
public class PlayerInstance
{
	// コライダーの差し替え
	public static bool isDebugEnableReplaceCollider = true;
	/// <summary>
	/// Box size applied on each axis when the collider is replaced.
	/// </summary>
	public static float replaceBoxColliderSizeX = 1.5f;
	public static float replaceBoxColliderSizeY = 1.5f;

	// 追尾の検索を間引く
	public static bool isDebugEnableOptimizeHoming = true;
}
