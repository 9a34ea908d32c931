/*
 * Button that opens GvGDoumeiConfirm for its GvGGaikou, formatting message 358 with the clan name
 * of FromGvGDaimyoId; the gaikou must be set before a click.
 */
using UnityEngine;

public class GvGDoumeiButton : MonoBehaviour
{
	private GvGGaikou gvgGaikou;

	public GvGGaikou GvGGaikou {
		get {
			return this.gvgGaikou;
		}
		set {
			this.gvgGaikou = value;
		}
	}

	private void Start ()
	{
		
	}

	private void Update ()
	{
	}

	public void onClick ()
	{
		string message = string.Format (Message.GetMessage (358), Daimyo.getClanName (gvgGaikou.FromGvGDaimyoId));
		GvGDoumeiConfirm.Show (message, GvGDataStore.getInstance ().MyGvGPlayer, null, null, gvgGaikou);
	}
}
