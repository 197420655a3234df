/*
 * Tests the photo and export buttons by reading the JPEG files that the program reports through
 * its logged media-scanner calls. The tests check which UI and watermark objects show during a
 * photo, the analytics events for each camera, and the image sizes. Export should write one file
 * per marker and then open the gallery.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Phone;

public class PhotoTests : PhoneTests
{
    /// <summary>
    /// Captures the bracketed path list of a logged scanFile call, which holds the saved file's
    /// path.
    /// </summary>
    const string Scan = @"MediaScannerConnection\.scanFile\(.*, \[(.*)\], null, null\)";

    /// <summary>
    /// Walks the JPEG segments after the FF D8 start marker; each segment's big-endian length
    /// counts its own two length bytes, so a 16-byte segment at offset 2 moves on to offset 20. It
    /// stops at the first C0 frame, whose height sits at offsets 5–6 and width at 7–8, and returns
    /// the size as (width, height).
    /// </summary>
    static (int width, int height) JpegSize(string path)
    {
        var jpeg = File.ReadAllBytes(path);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg[..2]);
        int at = 2;
        while (jpeg[at + 1] != 0xC0) at += 2 + (jpeg[at + 2] << 8 | jpeg[at + 3]);
        return (jpeg[at + 7] << 8 | jpeg[at + 8], jpeg[at + 5] << 8 | jpeg[at + 6]);
    }

    [Fact]
    public void APhotoHidesTheUIShowsTheWatermarkOfItsCameraAndIsSaved()
    {
        // The print right after Photo shows the capture state, and the one after "wait 1" shows
        // the UI restored; after Switch the front camera uses WatermarkSelfie instead of
        // Watermark.
        var output = phone.Run("click Photo", "print", "wait 1", "print", "click Switch", "click Photo", "print", "wait 1");
        var screens = Screens(output);
        Assert.Equal(new[] { false, true, false }, screens.Select(s => Shown(s, "UI")));
        Assert.Equal(new[] { true, false, false }, screens.Select(s => Shown(s, "Watermark")));
        Assert.Equal(new[] { false, false, true }, screens.Select(s => Shown(s, "WatermarkSelfie")));
        Assert.Equal(new[] { "TakePicture_BackCamera", "TakePicture_FrontCamera" }, Logged(output, "Analytics event: (.*)"));
        var photos = Logged(output, Scan);
        Assert.Equal(2, photos.Length);
        // Photos are expected at 2160 wide by 3840 high.
        Assert.All(photos, photo => Assert.Equal((2160, 3840), JpegSize(photo)));
    }

    [Fact]
    public void ExportWritesEachMarkerThenOpensTheGallery()
    {
        var output = phone.Run("click Export", "wait 1");
        var markers = new[] { "Shark", "Specs", "Note9", "Turtle", "Octopus", "Rocket" };
        var files = Logged(output, Scan);
        // The files must be written in this marker order, each named with a trailing
        // "_<marker>.jpg".
        Assert.Equal(markers, files.Select(f => Regex.Match(f, @"_(\w+)\.jpg$").Groups[1].Value));
        Assert.All(files, file => Assert.Equal((512, 512), JpegSize(file)));
        // The gallery intent is read after the last scanFile, and EndsWith requires startActivity
        // to be the final output line.
        var gallery = output.Substring(output.LastIndexOf("scanFile"));
        Assert.Contains("Android: android.content.Intent.setType(image/jpeg)\n", gallery);
        Assert.EndsWith("Android: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)\n", gallery);
    }
}
