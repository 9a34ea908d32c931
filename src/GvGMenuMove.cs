/*
 * Moves the player's location to locationTo on the server. Only on success does it update the
 * local player, the map marker and the header name, and close the province menu.
 */
using NCMB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 国メニューの「移動」: 所在地を選んだ国へ移す
/// </summary>
public class GvGMenuMove : MonoBehaviour
{
	public int langId;
	public int locationFrom;
	public int locationTo;

	public void OnClick() {
		AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
		audioSources[0].Play();
		GvGPlayer myGvGPlayer = GvGDataStore.getInstance().MyGvGPlayer;
		WaitPanel waitPanel = WaitPanel.Show();
		GvGDataStore.updateLocation(myGvGPlayer.ObjectId, locationTo, (NCMBException e) => {
			waitPanel.Close();
			if (e != null) {
				Message.MakeMessage(335);
				return;
			}
			// The local copy changes only after the server accepts, so a failed update leaves both
			// sides unchanged.
			myGvGPlayer.Location = locationTo;
			// 地図の所在地アイコンとヘッダーを移動先に
			Transform oldUnit = GameObject.Find("KuniIconView").transform.Find(locationFrom + "/BusyoUnit");
			if (oldUnit != null) {
				Destroy(oldUnit.gameObject);
			}
			GvGController.UpdateLocationAnim(myGvGPlayer, locationTo);
			GameObject.Find("Header").transform.Find("Location/Value").GetComponent<Text>().text = new KuniInfo().getKuniName(locationTo, langId);
			// 国メニューを閉じる
			Destroy(GameObject.Find("GvGMenu(Clone)"));
			// The backdrop clone is removed only if one is found.
			if (GameObject.Find("TouchBack(Clone)")) {
				Destroy(GameObject.Find("TouchBack(Clone)"));
			}
		});
	}
}
