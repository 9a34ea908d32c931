/// <summary>
/// 合戦から戻る。
/// </summary>
public class BackStageButton
{
	// 部屋を出て GvGDataStore を消し、gvgMain へ戻る
	public static void doExitKassenScene(bool isShowMessage, int messageId) {
		if (isShowMessage) {
			Message.MakeMessage(messageId);
		}
		GvGGameScene.getInstance().switchSceneToMain(2.0f);
	}
}
