/*
 * Holds a GvGGaikou record that other code assigns through the property. On click, it formats
 * message 455 with the clan name of that record's target daimyo and opens the alliance-break
 * confirmation with the record.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GvGDoumeihakiButton : MonoBehaviour {
    private GvGGaikou gvgGaikou;

    public GvGGaikou GvGGaikou
    {
        get
        {
            return gvgGaikou;
        }
        set
        {
            gvgGaikou = value;
        }
    }

    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void onClick()
    {
        string message = string.Format(Message.GetMessage(455), Daimyo.getClanName(gvgGaikou.ToGvGDaimyoId));
        GvGDoumeiHakiConfirm.Show(message, GvGDataStore.getInstance().MyGvGPlayer, null, null, gvgGaikou);
    }
}
