/*
 * Handles store review requests by only logging them, and stores a flag, flushed at once, that
 * turns further requests off.
 */
using UnityEngine;

/*
 * ストアのレビュー依頼
 * ストアのレビュー画面はプラットフォームのサービスなので、ここではログを出すだけ
 */
public static class ReviewManager
{
	private const string KEY_REVIEW_REQUEST = "reviewRequest"; // レビューを依頼してよいか

	public static void Request()
	{
		Debug.Log("ReviewManager.Request: store review requested");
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
