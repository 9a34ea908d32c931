/*
 * One handler for three HR buttons, told apart by the GameObject's name. Join and Resign change
 * the player's daimyo on the server, and Change opens the general selection board in change mode.
 * A daimyo change deletes the records tied to the old house and then reloads the scene.
 */
using NCMB;
using UnityEngine;

/// <summary>
/// 人事: 浪人の仕官 (Join)、大名家からの出奔 (Resign)、武将の変更 (Change)
/// </summary>
public class GvGMenuHR : MonoBehaviour
{
	public GvGPlayer gvgPlayer;
	public int joinGvGDaimyoId;
	public string gvgDaimyoName;

	public void OnClick() {
		AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
		audioSources[0].Play();
		if (this.name == "Join") {
			// 仕官した大名家のチャットに新参の通知を送る
			PreviewLabs.PlayerPrefs.SetInt(GvGConsts.Key.newEntryUserGvG, (int)GvGConsts.NewEntryStatus.done);
			PreviewLabs.PlayerPrefs.Flush();
			changeDaimyo(joinGvGDaimyoId);
		} else if (this.name == "Resign") {
			// Daimyo id 0 leaves the player without a house.
			changeDaimyo(0);
		} else if (this.name == "Change") {
			// 武将選択 (変更時は選択ボタンが武将玉500を使って登録し直す)
			GameObject board = Instantiate(Resources.Load("Prefabs/GvG/FirstGvGBoardBusyoSelect")) as GameObject;
			board.transform.SetParent(GameObject.Find("Panel").transform);
			board.transform.localScale = new Vector2(1.3f, 1.3f);
			board.transform.localPosition = new Vector2(0f, 0f);
			GvGStart busyoSelect = board.transform.Find("BusyoSelect").GetComponent<GvGStart>();
			busyoSelect.changeFlg = true;
			busyoSelect.gvgPlayer = gvgPlayer;
			// changeFlg and gvgPlayer are set before createBusyoScrollView so the list is built in
			// change mode for this player.
			busyoSelect.createBusyoScrollView(board, true, GameObject.Find("GvGController").GetComponent<GvGController>(), gvgPlayer);
		}
	}

	// 所属を変え、元の家での謀略・交渉の記録を消してから地図を読み直す
	private void changeDaimyo(int gvgDaimyoId) {
		WaitPanel waitPanel = WaitPanel.Show();
		GvGDataStore.updateGvGDaimyoId(gvgPlayer.ObjectId, gvgDaimyoId, (NCMBException e) => {
			if (e != null) {
				// On failure only the panel closes; nothing is deleted and the scene stays.
				waitPanel.Close();
				Message.MakeMessage(335);
				return;
			}
			GvGDataStore.getInstance().DeleteRecordForChangeDaimyoAsync(gvgPlayer, (NCMBException e2) => {
				// The reload happens whatever the delete result, and the wait panel is left for
				// the reload to clear.
				GvGController.reloadScene();
			});
		});
	}
}
