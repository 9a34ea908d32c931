using UnityEngine;

/*
 * ストアのレビュー依頼
 * ストアのレビュー画面はここには無いので、依頼したことを記録するだけ
 */
public static class ReviewManager
{
	private const string KEY_REQUESTED = "reviewRequested"; // レビューを依頼した
	private const string KEY_REVIEW_REQUEST = "reviewRequest"; // レビューを依頼してよいか

	public static void Request()
	{
		Debug.Log("ReviewManager.Request: store review requested");
		PreviewLabs.PlayerPrefs.SetBool(KEY_REQUESTED, true);
		PreviewLabs.PlayerPrefs.Flush();
	}

	/// <summary>
	/// 以後レビューを依頼しない
	/// </summary>
	public static void SetReviewRequestFalse()
	{
		PreviewLabs.PlayerPrefs.SetBool(KEY_REVIEW_REQUEST, false);
		PreviewLabs.PlayerPrefs.Flush();
	}
}
