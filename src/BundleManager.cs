/*
 * Keeps a set of downloadable asset bundles in an AssetData folder under the app's persistent data
 * path, downloads them from the web and attaches their prefabs to scene image targets. On start,
 * bundles already on disk are loaded and flagged, unlisted files are deleted, and the download
 * list UI is rebuilt. A download shows a progress bar just below its list entry, then saves the
 * bytes, loads the bundle and rebuilds the list. Loading instantiates each GameObject asset under
 * the object named "ImageTarget_" plus the asset's name, replacing that target's earlier children.
 * GetFilePath is the one mapping from bundle name to disk path used by every step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using System.IO;

public class BundleManager : MonoBehaviour
{
    public BundleData[] bundles;
    public GameObject downloadOptionPrefab;
	public GameObject downloadOptionPanel;
    public Image progressBar;
    public RectTransform installedText;
    public RectTransform newText;
    // Start is called before the first frame update
    void Start()
    {
		for (int i = 0; i < bundles.Length; i++)
		{
            string path = GetFilePath(bundles[i].fileName);
            if (File.Exists(path)){
                // Loading runs as a coroutine over later frames, so the downloaded flag is set
                // here whether or not the load succeeds.
                StartCoroutine(LoadAssetBundle(path));
                bundles[i].downloaded = true;
            }
            else{
                bundles[i].downloaded = false;
            }
		}

        // The bar stays hidden until a download starts.
        progressBar.gameObject.SetActive(false);

        // DeleteFile rebuilds the list after each file it removes, and the list is then rebuilt
        // once more below.
        DeleteOldFiles();

		SetDownloadOptions();
    }

	public void Download(string uRL, string fileName, RectTransform downloadOption)
    {
        StartCoroutine(DownloadAssetBundle(uRL, fileName, downloadOption));
    }

    /// <summary>
    /// Polls the request each frame to drive the progress bar; only a successful response is saved
    /// and loaded.
    /// </summary>
    IEnumerator DownloadAssetBundle(string URL, string fileName, RectTransform downloadOption)
    {
        UnityWebRequest request = UnityWebRequest.Get(URL);

        DownloadHandler bundle = request.downloadHandler;
        // The send is not awaited; the loop below checks isDone every frame instead.
        request.SendWebRequest();

        progressBar.fillAmount = 0f;
        // Putting the bar at the entry's sibling index plus one makes the panel's layout draw it
        // directly below the clicked entry.
        progressBar.rectTransform.SetSiblingIndex(downloadOption.GetSiblingIndex() + 1);
        progressBar.gameObject.SetActive(true);
        
        while (!request.isDone)
        {
            progressBar.fillAmount = request.downloadProgress;
            yield return null;
        }

        progressBar.gameObject.SetActive(false);

        // On a network or HTTP error nothing is written and the list is left as it was.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogError("Error while Downloading Data: " + request.error);
        }
        else
        {
            // bundle.data holds the whole response body, which is only complete once isDone is
            // true.
            SaveAssetBundle(bundle.data, GetFilePath(fileName));
            SetDownloadOptions();
		}
        // Dispose runs on both branches, after the downloaded bytes have already been copied to
        // disk.
        request.Dispose();
    }
    /// <summary>
    /// Creates the AssetData folder if needed, then writes the bytes; a write failure is logged as
    /// a warning and the bundle is not loaded.
    /// </summary>
    void SaveAssetBundle(byte[] data, string path)
    {
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        try{
			File.WriteAllBytes(path, data);
            // Slashes are swapped only in the logged text, not in the path that was written.
            Debug.Log("Saved Data to: " + path.Replace("/", "\\"));
            StartCoroutine(LoadAssetBundle(path));
        }
        catch (System.Exception e){
			Debug.LogWarning("Failed To Save Data to: " + path.Replace("/", "\\"));
			Debug.LogWarning("Error: " + e.Message);
        }
    }

    /// <summary>
    /// Loads a bundle file asynchronously and places each of its GameObject assets on its matching
    /// image target.
    /// </summary>
    IEnumerator LoadAssetBundle(string path)
    {
		if (!Directory.Exists(Path.GetDirectoryName(path)))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
		}
        var bundle = AssetBundle.LoadFromFileAsync(path);
        yield return bundle;
        AssetBundle loadedAssetBundle = bundle.assetBundle;
        // A file that is not a valid bundle gives a null result; the coroutine logs it and stops.
        if (loadedAssetBundle == null)
        {
            Debug.Log("Failed to load AssetBundle!");
            yield break;
        }
        var request = loadedAssetBundle.LoadAllAssetsAsync<GameObject>();
        yield return request;
        Debug.Log("Unpacking " + loadedAssetBundle.name);
		for (int i = 0; i < request.allAssets.Length; i++)
		{
			// Matching is by name, e.g. an asset "Car" goes to "ImageTarget_Car"; GameObject.Find
			// only returns active objects.
			GameObject marker = GameObject.Find("ImageTarget_" + request.allAssets[i].name);
			if (marker != null)
			{
                Transform target = marker.transform;
                foreach (Transform child in target)
                {
                    Destroy(child.gameObject);
                }
                // Destroy is deferred to the end of the frame, so detaching the old children now
                // leaves the new instance as the target's only child at once.
                target.DetachChildren();

				Transform content = ((GameObject)Instantiate(request.allAssets[i], target)).transform;
				content.localPosition = Vector3.zero;
				content.localRotation = Quaternion.identity;
				content.localScale = Vector3.one;
				Renderer[] renderers = content.GetComponentsInChildren<Renderer>();
                for (int j = 0; j < renderers.Length; j++){
					// The placed content starts with every renderer disabled; nothing in this
					// method turns them back on.
					renderers[j].enabled = false;
                }
				content.gameObject.SetActive(true);
			}
			else
			{
				Debug.Log("No marker found for " + request.allAssets[i].name);
			}

		}
        // Unloading with false frees the bundle but keeps the objects instantiated from it.
        loadedAssetBundle.Unload(false);

    }
    /// <summary>
    /// Rebuilds the list: removes only children that carry a DownloadOption, keeping the headings
    /// and progress bar, then adds one entry per bundle.
    /// </summary>
    void SetDownloadOptions()
    {
        foreach (Transform child in downloadOptionPanel.transform)
        {
            if (child.GetComponent<DownloadOption>()){
				Destroy(child.gameObject);
            }
        }

        int installed = 0;
		for (int i = 0; i < bundles.Length; i++)
		{
            // Status is read from disk each time; the bundles' downloaded field is not updated
            // here.
            bool downloaded = File.Exists(GetFilePath(bundles[i].fileName));


			GameObject downloadOption = Instantiate(downloadOptionPrefab, downloadOptionPanel.transform);
			downloadOption.GetComponent<DownloadOption>().Setup(bundles[i].fileName, downloaded, bundles[i].isNew, bundles[i].uRL);
			if (downloaded)
			{
                // Each entry goes directly after its heading, so entries end up in reverse order:
                // with A and B both downloaded the panel reads installedText, B, A.
                downloadOption.GetComponent<RectTransform>().SetSiblingIndex(installedText.GetSiblingIndex() + 1);
                installed++;
			}
			else
			{
                downloadOption.GetComponent<RectTransform>().SetSiblingIndex(newText.GetSiblingIndex() + 1);
			}

		}

        // A heading is hidden when its section is empty; e.g. with 3 bundles all installed,
        // newText is hidden.
        if (installed == 0){ installedText.gameObject.SetActive(false); }
        else { installedText.gameObject.SetActive(true); }

        if (installed == bundles.Length) { newText.gameObject.SetActive(false); }
        else { newText.gameObject.SetActive(true); }

        // Moved to the end so the new entries cannot displace it; a download moves it next to its
        // entry again.
        progressBar.rectTransform.SetAsLastSibling();
    }

    /// <summary>
    /// Deletes every file in AssetData whose name is not a listed fileName plus ".unity3d"; e.g. an
    /// unlisted "old.unity3d" becomes DeleteFile("old").
    /// </summary>
    void DeleteOldFiles()
	{
        try
        {
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "AssetData"));

            if (dir.Exists)
            {
                FileInfo[] fileInfos = dir.GetFiles();
                
                foreach (FileInfo fileInfo in fileInfos){
                    bool unlisted = true;
					for (int j = 0; j < bundles.Length; j++)
					{
                        if(fileInfo.Name == bundles[j].fileName + ".unity3d"){
                            unlisted = false;
                            break;
                        }

					}

					if (unlisted)
					{
						DeleteFile(fileInfo.Name.Replace(".unity3d", string.Empty));
					}
                }
            }
        }
		catch (DirectoryNotFoundException e)
		{
			Debug.LogError("Directory not found: " + e.Message);
		}



    }

    /// <summary>
    /// Called by the list's delete buttons; removes the file only, so content already placed under
    /// image targets stays in the scene.
    /// </summary>
    public void DeleteFile(string fileName)
    {
        Debug.Log("Deleting " + fileName);
        File.Delete(GetFilePath(fileName));
        SetDownloadOptions();
    }

    /// <summary>
    /// Example: fileName "cars" maps to &lt;persistentDataPath&gt;/AssetData/cars.unity3d.
    /// </summary>
    string GetFilePath(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, "AssetData");
        path = Path.Combine(path, fileName + ".unity3d");

        return path;
    }
}
