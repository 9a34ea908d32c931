// NCMB Unity SDK の NCMBCountCallback の代替 (動く置き換え): ゲームの呼び出しから書いたもの
namespace NCMB
{
	// 件数取得の結果
	public delegate void NCMBCountCallback(int count, NCMBException e);
}
