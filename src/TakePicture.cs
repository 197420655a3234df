/*
 * Captures the camera view at superSize times the screen resolution, saves it as a timestamped
 * JPEG in the device camera folder, and registers it with Android's media scanner. During capture
 * the UI is hidden and the watermark matching the current camera direction is shown, and an
 * analytics event records which camera was used. A finally block restores the UI and hides both
 * watermarks. OpenGallery opens an image-viewing intent and is also called by SaveMarkers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using UnityEngine.Analytics;

public class TakePicture : MonoBehaviour
{
    public float superSize = 2f;

    public GameObject uI;
    public GameObject watermark;
    public GameObject watermarkSelfie;
 
    public void Record()
    {
        StartCoroutine("SavePicture");
    }

    IEnumerator SavePicture()
    {
        
        uI.SetActive(false);

        if (CameraDevice.Instance.GetCameraDirection() == CameraDevice.CameraDirection.CAMERA_FRONT)
        {
            watermarkSelfie.SetActive(true);
            AnalyticsEvent.Custom("TakePicture_FrontCamera", new Dictionary<string, object>
            {
            });
        }
        else
        {
			watermark.SetActive(true);
            AnalyticsEvent.Custom("TakePicture_BackCamera", new Dictionary<string, object>
            {
            });
		}

        // Capture starts only after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
        // The timestamp is to the second, so two captures within one second share a path and the
        // later one overwrites the earlier.
        string path = "/mnt/sdcard/DCIM/Camera/QuavilorSelfie_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
        // With superSize 2 a 1080x2280 screen gives 2160x4560; the int cast truncates fractional
        // sizes.
        int resolutionX = (int)(Screen.width * superSize);
		int resolutionY = (int)(Screen.height * superSize);
		RenderTexture rt = new RenderTexture(resolutionX, resolutionY, 24);
        Camera.main.targetTexture = rt;
		Texture2D screenImage = new Texture2D(resolutionX, resolutionY, TextureFormat.RGB24, false);
		float currentAspect = Camera.main.aspect;
        // The camera's aspect is set to match the render texture for this render and restored
        // afterwards.
        Camera.main.aspect = (float)resolutionX / resolutionY;

        Camera.main.Render();
        // ReadPixels copies from the active render texture, so it must be set before reading.
        RenderTexture.active = rt;
        screenImage.ReadPixels(new Rect(0, 0, resolutionX, resolutionY), 0, 0);
        // The camera is pointed back at the screen so later frames draw normally.
        Camera.main.targetTexture = null;
		Camera.main.aspect = currentAspect;
		RenderTexture.active = null;
		Destroy(rt);

        

        // The finally block restores the UI and hides both watermarks even if encoding, writing or
        // the Android calls throw.
        try
        {
            var imageBytes = screenImage.EncodeToJPG();
            Destroy(screenImage);
            System.IO.File.WriteAllBytes(path, imageBytes);

			AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject joContext = joActivity.Call<AndroidJavaObject>("getApplicationContext");

			AndroidJavaClass jcMediaScannerConnection = new AndroidJavaClass("android.media.MediaScannerConnection");
			jcMediaScannerConnection.CallStatic("scanFile", joContext, new string[] { path }, null, null);


			// A half-second wait before the UI comes back.
			yield return new WaitForSeconds(0.5f);
        }
        finally
        {
			uI.SetActive(true);
			watermark.SetActive(false);
            watermarkSelfie.SetActive(false);
        }
	}

    /// <summary>
    /// Builds an ACTION_VIEW intent for image/jpeg with a content URI for internal media images and
    /// starts it from the current Android activity.
    /// </summary>
    public void OpenGallery(){
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "content://media/internal/images/media");

		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
