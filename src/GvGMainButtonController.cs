/*
 * Loads the gvgKassen scene through Photon when the kassen button is clicked.
 */
using UnityEngine;

public class GvGMainButtonController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void OnClickKassen()
    {
        PhotonNetwork.LoadLevel("gvgKassen");
    }
}
