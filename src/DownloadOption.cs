/*
 * One list entry that shows a bundle name with either a download or a delete button, both wired to
 * the BundleManager on the object named "Manager".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DownloadOption : MonoBehaviour
{
    public Button downloadButton;
    public Button deleteButton;
    public Text nameText;

    public void Setup(string fileName, bool downloaded, bool isNew, string uRL)
	{
		nameText.text = fileName;
        // The manager is looked up by name at click time, and this entry's RectTransform is passed
        // so the progress bar can sit directly below it.
        downloadButton.onClick.AddListener(delegate { GameObject.Find("Manager").GetComponent<BundleManager>().Download(uRL, fileName, this.GetComponent<RectTransform>()); });
		deleteButton.onClick.AddListener(delegate { GameObject.Find("Manager").GetComponent<BundleManager>().DeleteFile(fileName); });
        // Only one of the two buttons is visible, chosen by whether the file is on disk.
        if (downloaded){
            downloadButton.gameObject.SetActive(false);
            deleteButton.gameObject.SetActive(true);
        }
        else{
			downloadButton.gameObject.SetActive(true);
			deleteButton.gameObject.SetActive(false);
        }
	}
}
