using NCMB;
using UnityEngine;
using UnityEngine.SceneManagement;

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
			changeDaimyo(0);
		} else if (this.name == "Change") {
			// 武将選択 (変更時は武将玉500を使う)
			GameObject board = Instantiate(Resources.Load("Prefabs/GvG/FirstGvGBoardBusyoSelect")) as GameObject;
			board.transform.SetParent(GameObject.Find("Panel").transform);
			board.transform.localScale = new Vector2(1.3f, 1.3f);
			board.transform.localPosition = new Vector2(0f, 0f);
			board.GetComponent<GvGStart>().createBusyoScrollView(board, true, GameObject.Find("GvGController").GetComponent<GvGController>(), gvgPlayer);
		}
	}

	private void changeDaimyo(int gvgDaimyoId) {
		WaitPanel waitPanel = WaitPanel.Show();
		GvGDataStore.updateGvGDaimyoId(gvgPlayer.ObjectId, gvgDaimyoId, (NCMBException e) => {
			waitPanel.Close();
			if (e != null) {
				Message.MakeMessage(335);
				return;
			}
			GvGController.reloadScene();
		});
	}
}
