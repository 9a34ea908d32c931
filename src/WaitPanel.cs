/*
 * Loads a wait-overlay prefab from Resources and attaches it under the object named "Panel" if one
 * exists, otherwise under "Canvas", returning its component. Callers can then set its message and
 * later destroy it with Close. CloseMain does not destroy the overlay; it sets the run flag on the
 * child boards named Right and Left.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitPanel : MonoBehaviour {
	private Text text;
	void Start () {
		// The text field stays null when no child named Text exists.
		if (transform.Find("Text")) {
			text = transform.Find("Text").gameObject.GetComponent<Text>();
		}
	}
	
	void Update () {
		
	}
	public void SetMessage(string message) {
		text.text = message;
	}
	public void Close() {
		if(gameObject != null) {
			Destroy(gameObject);
		}
	}
	public static WaitPanel Show() {
		GameObject canvas = GameObject.Find("Canvas");
		if (GameObject.Find("Panel")) {
			canvas = GameObject.Find("Panel");
		}
		string path = "Prefabs/Common/WaitPanel";

		GameObject prefab = Instantiate(Resources.Load(path)) as GameObject;
		prefab.transform.SetParent(canvas.transform);
		prefab.transform.localScale = new Vector2(1, 1);
		prefab.transform.localPosition = new Vector2(0, 0);
		
		return prefab.GetComponent<WaitPanel>();
	}

	public static WaitPanel ShowMain() {
		GameObject canvas = GameObject.Find("Canvas").gameObject;
		if (GameObject.Find("Panel")) {
			canvas = GameObject.Find("Panel").gameObject;
		}
		string path = "Prefabs/Common/WaitPanelMain";
		
		GameObject prefab = Instantiate(Resources.Load(path)) as GameObject;
		prefab.transform.SetParent(canvas.transform);
		// Unlike Show, the main overlay is stretched 1.25 times vertically.
		prefab.transform.localScale = new Vector2(1, 1.25f);
		prefab.transform.localPosition = new Vector2(0, 0);
		
		return prefab.GetComponent<WaitPanel>();
	}

	public void CloseMain() {
		OpenBoard("Right");
		OpenBoard("Left");
	}
	
	/// <summary>
	/// A board is skipped when either the child or its MoveBoard component is missing.
	/// </summary>
	private void OpenBoard(string name) {
		Transform board = this.transform.Find(name);
		if (board) {
			MoveBoard moveBoard = board.GetComponent<MoveBoard>();
			if(moveBoard) {
				moveBoard.runFlg = true;
			}
		}
	}
}
