// The start, the host's part: builds the scene, runs the player loop and takes a person's taps,
// the camera's reports and the phone's turns as commands on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

/// <summary>
/// Drives the game from text commands: Main builds the scene once, then each input line becomes
/// input at the start of one or more frames, and print reports what the scene holds after them.
/// </summary>
static class Program
{
    /// <summary>The bundles that BundleData lists, with their assets.</summary>
    static readonly (string file, bool isNew, string[] assets)[] Bundles =
    {
        ("sealife", false, new[] { "Turtle", "Octopus" }),
        ("space", true, new[] { "Rocket" }),
    };

    /// <summary>
    /// Expects two arguments, the persistent data folder and the base URL of the bundles; with
    /// fewer, indexing args throws. Reading stops at end of input, when ReadLine gives null.
    /// </summary>
    static void Main(string[] args)
    {
        Application.persistentDataPath = Path.GetFullPath(args[0]);
        // An absolute, device-style path made on the host's own file system; CreateDirectory
        // leaves an existing folder as it is.
        Directory.CreateDirectory("/mnt/sdcard/DCIM/Camera");
        // Trailing slashes are dropped so the bundle URLs built below have exactly one: "base/"
        // becomes "base", and the sealife bundle's URL becomes "base/sealife.unity3d".
        BuildScene(args[1].TrimEnd('/'));
        // One frame before any command runs Start on the active behaviours, so the first command
        // meets a started scene.
        Player.Frame();
        string line;
        while ((line = Console.ReadLine()) != null) Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    static GameObject Make(string name, Transform parent, bool rect = false)
    {
        // With rect, the object's transform is a RectTransform. Setting parent afterwards moves
        // the object from the roots to under parent, or keeps it a root when parent is null.
        var o = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        o.transform.parent = parent;
        return o;
    }

    static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        // The Image lets the menu read each button's icon through GetComponent<Image>; a null
        // onClick leaves the button with no listener.
        var o = Make(name, parent, true);
        o.AddComponent<Image>();
        var button = o.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Text MakeText(string name, Transform parent, string text)
    {
        var label = Make(name, parent, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>Builds and wires everything under an inactive root, then activates it.</summary>
    static void BuildScene(string bundleUrl)
    {
        var scene = new GameObject("Scene");
        // The scene is built inactive so that AddComponent calls no OnEnable while fields are
        // still unset. Activating it at the end enables the active tree once, fully wired.
        scene.SetActive(false);
        var root = scene.transform;
        Make("Main Camera", root).AddComponent<Camera>();

        var manager = Make("Manager", root);
        var bundleManager = manager.AddComponent<BundleManager>();
        var infoBox = manager.AddComponent<InfoBox>();
        var menu = manager.AddComponent<Menu>();
        var takePicture = manager.AddComponent<TakePicture>();
        var saveMarkers = manager.AddComponent<SaveMarkers>();
        var switchCamera = manager.AddComponent<SwitchCamera>();

        var ui = Make("UI", root, true);
        var orientation = ui.AddComponent<OrientationChange>();
        orientation.panelPortrait = Make("Portrait", ui.transform, true);
        orientation.panelLandscapeLeft = Make("LandscapeLeft", ui.transform, true);
        orientation.panelLandscapeRight = Make("LandscapeRight", ui.transform, true);
        // The Images of the five buttons become the menu's icons, in this order.
        menu.icons = new[]
        {
            MakeButton("Menu", ui.transform, menu.Toggle),
            MakeButton("Info", ui.transform, infoBox.ToggleInfo),
            MakeButton("Photo", ui.transform, takePicture.Record),
            MakeButton("Switch", ui.transform, switchCamera.ChangeCameraView),
            MakeButton("Export", ui.transform, saveMarkers.ExportMarkers),
        }.Select(b => b.GetComponent<Image>()).ToArray();
        var downloads = Make("Downloads", ui.transform, true);
        // The same panel is the menu's only dropdown and the bundle manager's option panel, with
        // the Installed and New labels and the progress bar under it.
        menu.dropdowns = new[] { downloads };
        bundleManager.downloadOptionPanel = downloads;
        bundleManager.installedText = (RectTransform)MakeText("Installed", downloads.transform, "Installed").transform;
        bundleManager.newText = (RectTransform)MakeText("New", downloads.transform, "New").transform;
        bundleManager.progressBar = Make("ProgressBar", downloads.transform, true).AddComponent<Image>();

        var info = Make("InfoCanvas", root, true);
        // Close calls the same ToggleInfo as the Info button.
        MakeButton("Close", info.transform, infoBox.ToggleInfo);
        infoBox.canvasUI = ui;
        infoBox.canvasInfo = info;
        takePicture.uI = ui;
        // Each watermark starts inactive, as a direct child of the root outside the UI.
        GameObject Watermark(string name)
        {
            var watermark = Make(name, root, true);
            watermark.AddComponent<Image>();
            watermark.SetActive(false);
            return watermark;
        }
        takePicture.watermark = Watermark("Watermark");
        takePicture.watermarkSelfie = Watermark("WatermarkSelfie");

        var markers = new Dictionary<string, Texture2D>();
        // Makes an image target named ImageTarget_ plus the name and records a 512x512 texture
        // under that name. A repeated name would add a second target and replace the first
        // texture.
        Transform Target(string name)
        {
            var target = Make("ImageTarget_" + name, root);
            target.AddComponent<TrackableBehaviour>();
            target.AddComponent<MarkerAnalytics>();
            markers[name] = new Texture2D(512, 512, TextureFormat.RGB24, false) { name = name };
            return target.transform;
        }

        var shark = Make("Shark", Target("Shark"));
        shark.AddComponent<Renderer>();
        shark.AddComponent<Animator>();
        shark.AddComponent<Shark>();
        var rotate = shark.AddComponent<Rotate>();
        rotate.speed = 90;
        rotate.axis = Rotate.Axis.y;

        var specs = Make("Specs", Target("Specs")).AddComponent<Specs>();
        specs.specsCanvas = MakeText("SpecsCanvas", specs.transform, "Specs").gameObject;

        var phone = Make("Phone", Target("Note9"));
        phone.AddComponent<VideoPlayer>();
        phone.AddComponent<VideoPlayer>();
        var dexNote9 = phone.AddComponent<DexNote9>();
        dexNote9.note9Video = "Note9.clip";
        dexNote9.dexVideo = "Dex.clip";
        dexNote9.note9Renderer = Make("Note9Screen", phone.transform).AddComponent<Renderer>();
        dexNote9.dexRenderer = Make("DexScreen", phone.transform).AddComponent<Renderer>();
        dexNote9.animator = phone.AddComponent<Animator>();

        // Bundle assets get targets too: Turtle, Octopus and Rocket, each with a texture that the
        // bundle data below picks up by name.
        foreach (var asset in Bundles.SelectMany(b => b.assets)) Target(asset);
        // One BundleData per entry. For sealife with base "base", the URL is
        // "base/sealife.unity3d" and the markers are the Turtle and Octopus textures, in the
        // listed order.
        bundleManager.bundles = Bundles.Select(b => new BundleData
        {
            fileName = b.file,
            isNew = b.isNew,
            uRL = bundleUrl + "/" + b.file + ".unity3d",
            markers = b.assets.Select(a => markers[a]).ToArray(),
        }).ToArray();
        // All six textures: Shark, Specs, Note9 and the three bundle assets.
        saveMarkers.markers = markers.Values.ToArray();

        var prefabs = Make("Prefabs", root);
        // The inactive Prefabs parent keeps the template row from running or showing; a copy
        // placed under an active parent is enabled when it is made.
        prefabs.SetActive(false);
        var row = Make("DownloadOption", prefabs.transform, true);
        var option = row.AddComponent<DownloadOption>();
        option.nameText = row.AddComponent<Text>();
        option.downloadButton = MakeButton("Download", row.transform, null);
        option.deleteButton = MakeButton("Delete", row.transform, null);
        bundleManager.downloadOptionPrefab = row;

        scene.SetActive(true);
    }

    static void Run(string[] words)
    {
        // A blank line is ignored.
        if (words.Length == 0) return;
        switch (words[0])
        {
            // The when guards send a wrong word count or an unparsable value to the default
            // branch, which reports an unknown command. A click runs its listeners as the input at
            // the start of one frame.
            case "click" when words.Length == 2 || words.Length == 3:
                var button = FindButton(words[1], words.Length == 3 ? words[2] : null);
                if (button == null) Console.WriteLine("No active button " + words[1] + (words.Length == 3 ? " in the row of " + words[2] : ""));
                else Player.Frame(button.onClick.Invoke);
                break;
            // Enum.TryParse matches case-sensitively and also accepts a number. The update is
            // delivered as the input of its own frame.
            case "track" when words.Length == 3 && Enum.TryParse(words[2], out TrackableBehaviour.Status status):
                // Find sees only active objects, so a target under an inactive parent counts as
                // missing.
                var target = GameObject.Find(words[1])?.GetComponent<TrackableBehaviour>();
                if (target == null) Console.WriteLine("No image target " + words[1]);
                else Player.Frame(() => target.OnTrackerUpdate(status));
                break;
            case "orientation" when words.Length == 2 && Enum.TryParse(words[1], out ScreenOrientation turn):
                // Turning to the orientation that is already current changes nothing.
                Player.Frame(() => Screen.orientation = turn);
                break;
            case "wait" when words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                // Runs round(seconds / deltaTime) frames. With frames of 1/30 s, "wait 1" runs 30
                // and "wait 0.01" runs none. The invariant culture makes "0.5" parse the same in
                // any locale.
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Player.Frame();
                break;
            // Extra words after print are ignored. Every root is listed with its whole subtree,
            // inactive objects included.
            case "print":
                Console.WriteLine("Scene:");
                foreach (var o in Player.Roots) Print(o, 1);
                break;
            default:
                Console.WriteLine("Unknown command: " + string.Join(" ", words));
                break;
        }
    }

    static Button FindButton(string name, string row)
    {
        // Only active objects are searched. With a row, the search narrows to the direct active
        // children of each object whose DownloadOption label equals row, so "click Delete space"
        // finds the Delete button in the row labelled space. The first object with the name that
        // holds a Button wins.
        var scope = Player.ActiveObjects();
        if (row != null)
            scope = scope.Where(o => o.GetComponent<DownloadOption>()?.nameText.text == row)
                .SelectMany(o => o.transform.Cast<Transform>().Select(t => t.gameObject).Where(c => c.activeInHierarchy));
        return scope.Where(o => o.name == name).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
    }

    static void Print(GameObject o, int depth)
    {
        // Components whose State is null are left out, so an object with none prints its name
        // alone.
        var states = o.transform.GetComponents<Component>().Select(State).Where(s => s != null).ToList();
        // Roots print two spaces in under the "Scene:" heading, their children four, and so on.
        Console.WriteLine(new string(' ', 2 * depth) + o.name + (o.activeSelf ? "" : " (inactive)") + (states.Count > 0 ? ": " + string.Join(", ", states) : ""));
        foreach (Transform child in o.transform) Print(child.gameObject, depth + 1);
    }

    /// <summary>
    /// The first matching case wins, and a Transform is reported only when rotated. A clip that
    /// played to its end stops with its time at its length, so it reads as paused, not stopped. A
    /// fill of 0.5 prints as "0.5" and a fill of 1 as "1".
    /// </summary>
    static string State(Component c) => c switch
    {
        Text label => "text \"" + label.text + "\"",
        Image image => FormattableString.Invariant($"image fill {image.fillAmount:0.##} alpha {image.color.a:0.##}"),
        Renderer renderer => "renderer " + (renderer.enabled ? "on" : "off")
            + (renderer.material?.mainTexture is Texture texture ? " showing " + texture.width + "x" + texture.height : ""),
        Animator animator => animator.ToString(),
        VideoPlayer video => FormattableString.Invariant($"video {(video.isPlaying ? "playing" : video.time > 0 ? "paused" : "stopped")} at {video.time:0.0} s"),
        Transform transform when !transform.localRotation.Equals(Quaternion.identity) => "rotation " + transform.localRotation.eulerAngles,
        _ => null,
    };
}
