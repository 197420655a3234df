/*
 * Opens and closes a set of dropdown objects together and dims the icons while they are open.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public GameObject[] dropdowns;
    public Image[] icons;
    bool down;
    // Start is called before the first frame update
    void Start()
    {
		// Dropdowns start hidden, matching down being false.
		foreach (GameObject obj in dropdowns)
		{
			obj.SetActive(false);
		}
    }

    public void Toggle(){
        down = !down;

        foreach(GameObject obj in dropdowns){
            obj.SetActive(down);
        }

        float alpha;
        // Open sets every icon's alpha to 0.5, closed sets it back to 1; the colour channels are
        // kept.
        if (down){
            alpha = 0.5f;
        }
        else{
            alpha = 1f;
        }

        foreach(Image icon in icons){
            Color tempColor = icon.color;
            tempColor.a = alpha;
            icon.color = tempColor;
        }
    }
}
