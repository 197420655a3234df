/*
 * Asset describing one downloadable bundle: its source address, local file name, download and new
 * flags, and marker textures.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Bundle", menuName = "Bundle Data" )]
public class BundleData : ScriptableObject {
    public bool downloaded;
    public string uRL;
    public string fileName;
    public bool isNew;
    public Texture2D[] markers;
}
