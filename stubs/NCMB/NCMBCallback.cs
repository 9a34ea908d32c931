// NCMB Unity SDK の NCMBCallback の代替 (動く置き換え): ゲームの呼び出しから書いたもの
namespace NCMB
{
	// 保存・削除の結果 (e は成功なら null)
	public delegate void NCMBCallback(NCMBException e);
}
