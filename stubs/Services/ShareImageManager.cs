// Stand-in for the screenshot-and-share service (a screenshot from the renderer and the OS share sheet).
// Compose makes a blank image of the screen's size; Share prints what it would share and keeps count for a test to read.
using UnityEngine;

public class ShareImageManager : MonoBehaviour
{
    public Texture2D LastImage { get; private set; }
    public int ShareCount { get; private set; }

    public Texture2D Compose()
    {
        LastImage = new Texture2D(Screen.width, Screen.height);
        Debug.Log("ShareImageManager: Composed a " + Screen.width + "x" + Screen.height + " screenshot");
        return LastImage;
    }

    public void Share()
    {
        ShareCount++;
        Debug.Log("ShareImageManager: Open the share sheet" + (LastImage != null ? " with the " + LastImage.width + "x" + LastImage.height + " screenshot" : ""));
    }
}
