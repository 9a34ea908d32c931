/*
 * Shows or hides a child image through SetActive, ignoring a null image. getAction finds a scene
 * object by name and returns its ShowAlertImage as a System.Action, the form that
 * ChatMessageStateManager.RegisterUpdateAction accepts.
 */
using UnityEngine;

public class GvGAlertImage : MonoBehaviour
{
    public GameObject image;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetImageVisible(bool isVisible)
    {
        if (image != null)
        {
            image.SetActive(isVisible);
        }
    }

    public void ShowAlertImage()
    {
        SetImageVisible(true);
    }

    public void HideAlertImage()
    {
        SetImageVisible(false);
    }

    static public System.Action getAction(string nameButton)
    {
        GameObject btn = GameObject.Find(nameButton);
        if (btn)
        {
            GvGAlertImage chatButton = btn.GetComponent<GvGAlertImage>();
            if (chatButton)
            {
                return chatButton.ShowAlertImage;
            }
        }
        // Null when the object is missing or lacks this component; UpdateButton skips null actions
        // through ?.Invoke.
        return null;
    }
}
