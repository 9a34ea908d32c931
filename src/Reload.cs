/*
 * On click, destroys the PvP data object, plays the first SEController sound, then reloads the pvp
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Reload : MonoBehaviour {

	public void OnClick(){
		Destroy (GameObject.Find ("PvPDataStore").gameObject);
		AudioSource[] AD = GameObject.Find ("SEController").GetComponents<AudioSource> ();
		AD [0].Play ();
		SceneManager.LoadScene ("pvp");
	}
}
