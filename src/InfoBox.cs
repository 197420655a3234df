/*
 * Switches between the main UI canvas and the info canvas, starting with the UI shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoBox : MonoBehaviour
{
    public GameObject canvasUI;
    public GameObject canvasInfo;
    // Start is called before the first frame update
    void Start()
    {
        canvasUI.SetActive(true);
        canvasInfo.SetActive(false);
    }

    public void ToggleInfo(){
        // Each call flips both canvases based on their activeInHierarchy state.
        canvasUI.SetActive(!canvasUI.activeInHierarchy);
		canvasInfo.SetActive(!canvasInfo.activeInHierarchy);
    }
}
