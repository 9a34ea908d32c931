// NCMB Unity SDK の NCMBQueryCallback の代替 (動く置き換え): ゲームの呼び出しから書いたもの
using System.Collections.Generic;

namespace NCMB
{
	// 検索の結果
	public delegate void NCMBQueryCallback<T>(List<T> objList, NCMBException e);
}
