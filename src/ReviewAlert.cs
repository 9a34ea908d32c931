/*
 * Three choice handlers for a review prompt; each one destroys the prompt.
 */
using UnityEngine;

public class ReviewAlert : MonoBehaviour {

	//レビューを促す
	public void Review(){
		ReviewManager.Request ();
		ReviewManager.SetReviewRequestFalse ();

		Destroy (this.gameObject);
	}

	//あとで
	public void Later(){
		// Leaves the review request flag untouched, unlike Review and Refuse.
		Destroy (this.gameObject);
	}

	//レビューを拒否
	public void Refuse(){
		ReviewManager.SetReviewRequestFalse ();
		Destroy (this.gameObject);
	}
}
