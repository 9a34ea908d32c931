/*
 * Compares the server's Android version with the running app's version and reports the result
 * through the callback. A fetch error or missing info shows message 406 and reports false. An
 * older app gets a yes/no dialog that opens the app's store page on yes. The callback runs before
 * that dialog is answered.
 */
using System;
using NCMB;
using UnityEngine;


public class GvGVersionChecker
{
	public delegate void Callback(bool isLatestVersion);


	public static void CheckLatestVersion(Callback callback)
	{
		WaitPanel waitPanel = WaitPanel.Show();
		GvGDataStore.getGvGInfo(delegate(NCMBException e, GvGInfo gvgInfo) {
			bool isLatestVersion = false;
			if (e != null || gvgInfo == null) {
				Message.MakeMessage(406);// ネットワークエラーのためアプリをアップデートできませんでした
			} else if (IsLatestVersion(gvgInfo)) {
				isLatestVersion = true;
			} else {
				GvGKassenConfirmDialog.Show(407, delegate(bool isYes){
					string url = string.Empty;
					url = string.Format("https://play.google.com/store/apps/details?id={0}", Application.identifier);
					if (isYes && url != string.Empty) {
						Application.OpenURL(url);
					}
				}, 379, 380);
			}
			if (callback != null) {
				callback(isLatestVersion);
			}
			waitPanel.Close();
		});
	}

	public static bool IsLatestVersion(GvGInfo gvgInfo)
	{
		bool ret = false;
		string latestVersion = string.Empty;
		latestVersion = gvgInfo.VersionAndroid;

		// Server 1.2 with app 1.3 gives true, and 1.4 gives false. A malformed string makes the
		// Version constructor throw.
		Version v1 = new Version(latestVersion);
		Version v2 = new Version( Application.version );
		if (v1.CompareTo(v2) <= 0) {
			ret = true;
		}
		return ret;
	}
	
}
