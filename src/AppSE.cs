/// <summary>
/// 効果音の番号 ("SEController" の AudioSource の並び順)
/// </summary>
public enum AppSE
{
	SE_DECIDE = 4, // 決定
}
