/*
 * Polls the GvG info every five seconds from a coroutine on a per-scene object. A missing record
 * or a maintenance flag shows a message and leaves GvG after four seconds; otherwise the latest
 * info is cached. StartCheck starts polling once per instance, and ExitSceneToMainStage sets
 * isExiting, which stops both the loop and any late reply from acting.
 */
using System.Collections;
using NCMB;
using UnityEngine;

/// <summary>
/// GvG情報 (gvgInfo) を定期的に読み、メンテナンス中や開催期間外になったらメインメニューへ戻す
/// 必要になった時にそのシーンに作られ、シーンと一緒に消える (各シーンで StartCheck する)
/// </summary>
public class GvGMaintenanceChecker : MonoBehaviour
{
	private const float INTERVAL_CHECK_SEC = 5.0f;

	private static GvGMaintenanceChecker instance;

	private GvGInfo currentGvGInfo = null;
	private bool isChecking = false;
	private bool isExiting = false;

	public static GvGMaintenanceChecker getInstance()
	{
		if (instance == null) {
			// Not kept across scene loads, so each scene gets a fresh checker and has to call
			// StartCheck again.
			instance = new GameObject("GvGMaintenanceChecker").AddComponent<GvGMaintenanceChecker>();
		}
		return instance;
	}

	/// <summary>
	/// 最後に読んだGvG情報 (まだなら null)
	/// </summary>
	public GvGInfo CurrentGvGInfo
	{
		get { return currentGvGInfo; }
	}

	/// <summary>
	/// 定期チェックを始める (始まっていれば何もしない)
	/// </summary>
	public static void StartCheck()
	{
		GvGMaintenanceChecker checker = getInstance();
		if (!checker.isChecking) {
			checker.isChecking = true;
			checker.StartCoroutine(checker.check());
		}
	}

	private IEnumerator check()
	{
		while (!isExiting) {
			// The next request goes out after the wait whether or not the previous reply has
			// arrived, so replies can overlap.
			GvGDataStore.getGvGInfo((NCMBException e, GvGInfo gvgInfo) => {
				// 通信エラーの時は次の回に読み直す
				if (e != null || isExiting) {
					return;
				}
				if (gvgInfo == null) {
					// 開催期間が終わった
					ExitSceneToMainStage(335, 4.0f);
				} else if (gvgInfo.IsMaintenance) {
					ExitSceneToMainStage(404, 4.0f);
				} else {
					currentGvGInfo = gvgInfo;
				}
			});
			yield return new WaitForSeconds(INTERVAL_CHECK_SEC);
		}
	}

	/// <summary>
	/// メッセージを出し、sec 秒後にGvGを抜けてメインメニュー (mainStage) へ戻る
	/// </summary>
	public static void ExitSceneToMainStage(int msgId, float sec)
	{
		GvGMaintenanceChecker checker = getInstance();
		checker.isExiting = true;
		Message.MakeMessage(msgId);
		// Runs on the checker, so the delayed exit stops if this scene's checker is destroyed
		// first.
		checker.StartCoroutine(checker.exitScene(sec));
	}

	private IEnumerator exitScene(float sec)
	{
		yield return new WaitForSeconds(sec);
		GvGController.exitGvGMain();
	}
}
