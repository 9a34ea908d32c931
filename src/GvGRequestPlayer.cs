/*
 * Button component whose OnClick handler is empty, so clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GvGRequestPlayer : MonoBehaviour {

    public void OnClick() {
        
    }
}
