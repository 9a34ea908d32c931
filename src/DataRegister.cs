/*
 * Writes the given value to the Unity console with a fixed prefix and does nothing more.
 */
using UnityEngine;

/*
 * 武将玉のサーバ登録
 * 武将玉はゲーム本体の別サーバで持っている。そのサーバはここには無いので、ログを出すだけの代わり。
 * (武将玉の値そのものは BusyoDama がプリファレンスに保存している)
 */
public static class DataRegister
{
	public static void UpdateBusyoDama(int busyoDama)
	{
		Debug.Log("DataRegister.UpdateBusyoDama: " + busyoDama);
	}
}
