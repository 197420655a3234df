/*
 * Writes each marker texture as a JPEG into the device camera folder, asks Android's media scanner
 * to index each file, and then opens the gallery through TakePicture on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaveMarkers : MonoBehaviour
{
    public Texture2D[] markers;

    public void ExportMarkers(){
        StartCoroutine("Export");
    }

    IEnumerator Export(){
		for (int i = 0; i < markers.Length; i++)
		{
			// File names come from texture names, so two markers with the same name write to the
			// same file.
			string path = "/mnt/sdcard/DCIM/Camera/QuavilorMarker_" + markers[i].name + ".jpg";
			// EncodeToJPG needs the texture to be readable on the CPU.
			var imageBytes = markers[i].EncodeToJPG();
			System.IO.File.WriteAllBytes(path, imageBytes);

			AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject joContext = joActivity.Call<AndroidJavaObject>("getApplicationContext");

			AndroidJavaClass jcMediaScannerConnection = new AndroidJavaClass("android.media.MediaScannerConnection");
			jcMediaScannerConnection.CallStatic("scanFile", joContext, new string[] { path }, null, null);
			// A short wait after each file spreads the work across frames.
			yield return new WaitForSeconds(0.01f);
		}
        // Requires a TakePicture component on this same object.
        GetComponent<TakePicture>().OpenGallery();
	}
}
