/*
 * Tests the bundle menu by running the example program through Phone. Bundle files can be placed
 * in the data directory before start-up, and other bundles are served over HTTP. Clicks and waits
 * go in as commands, and the printed scene comes back as output. Each test checks the log lines,
 * the files on disk, the clones unpacked under image targets and the menu rows as Menu flattens
 * them.
 */
using Xunit;
using static Phone;

public class BundleTests : PhoneTests
{
    /// <summary>
    /// Bundle texts: a "UnityFS" first line, then one name per line, and each name is expected to
    /// appear as a "&lt;name&gt;(Clone)" under "ImageTarget_&lt;name&gt;"; the "not a bundle" text
    /// used below lacks that first line and is expected to fail to load.
    /// </summary>
    const string Sealife = "UnityFS\nTurtle\nOctopus\n", Space = "UnityFS\nRocket\n";

    [Fact]
    public void StartUpDeletesUnlistedFilesAndUnpacksInstalledBundles()
    {
        phone.Install("sealife", Sealife);
        phone.Install("old", Space);
        // "old" is not one of the menu's bundles (only sealife and space appear), so start-up
        // deletes its file instead of unpacking it; the 0.2 s wait gives start-up time to finish
        // before the print.
        var output = phone.Run("click Menu", "wait 0.2", "print");
        Assert.Contains("Deleting old\n", output);
        Assert.False(File.Exists(phone.BundlePath("old")));
        Assert.Contains("Unpacking sealife\n", output);
        var screen = Screens(output)[0];
        Assert.Equal("Turtle(Clone): renderer off", Children(screen, "ImageTarget_Turtle"));
        Assert.Equal("Octopus(Clone): renderer off", Children(screen, "ImageTarget_Octopus"));
        // Rocket existed only in the deleted "old" file, so nothing is unpacked under its target.
        Assert.Equal("", Children(screen, "ImageTarget_Rocket"));
        Assert.Equal("Installed sealife Delete New space Download ProgressBar (inactive)", Menu(screen));
    }

    [Fact]
    public void DownloadShowsProgressThenSavesUnpacksAndInstalls()
    {
        phone.Install("sealife", Sealife);
        phone.Served["sealife.unity3d"] = Sealife;
        phone.Served["space.unity3d"] = Space;
        // The first print comes right after Download space is clicked, so the server is still
        // holding back the second half of the file and the progress bar is caught active.
        var screens = Screens(phone.Run("click Menu", "click Delete sealife", "click Download space", "print", "wait 5", "print",
            "click Download sealife", "wait 5", "print"));
        // With sealife deleted, nothing is installed, so the Installed header is inactive and
        // sealife's row has moved under New with a Download button.
        Assert.Equal("Installed (inactive) New space Download ProgressBar sealife Download", Menu(screens[0]));
        Assert.Equal("Installed space Delete New sealife Download ProgressBar (inactive)", Menu(screens[1]));
        Assert.Equal(Space, File.ReadAllText(phone.BundlePath("space")));
        Assert.Equal("Rocket(Clone): renderer off", Children(screens[1], "ImageTarget_Rocket"));
        // Once both bundles are installed, no row is left under New and that header turns
        // inactive.
        Assert.Equal("Installed space Delete sealife Delete New (inactive) ProgressBar (inactive)", Menu(screens[2]));
        // The load at start-up is replaced by the downloaded one, not added to.
        Assert.Equal("Turtle(Clone): renderer off", Children(screens[2], "ImageTarget_Turtle"));
    }

    [Fact]
    public void DeleteRemovesTheFileAndMovesTheRowBackUnderNew()
    {
        phone.Install("sealife", Sealife);
        phone.Install("space", Space);
        var screens = Screens(phone.Run("click Menu", "click Delete sealife", "print", "click Delete space", "print"));
        Assert.False(File.Exists(phone.BundlePath("sealife")));
        Assert.Equal("Installed space Delete New sealife Download ProgressBar (inactive)", Menu(screens[0]));
        // After the last delete, the Installed header goes inactive and both rows are back under
        // New, each with a Download button.
        Assert.Equal("Installed (inactive) New space Download sealife Download ProgressBar (inactive)", Menu(screens[1]));
    }

    [Fact]
    public void FailedDownloadsAndDeletingWhatIsNotInstalled()
    {
        // sealife is not served at all, so its download gets a 404; space is served but its text
        // is not a bundle.
        phone.Served["space.unity3d"] = "not a bundle";
        var output = phone.Run("click Menu", "click Download sealife", "wait 3", "click Download space", "wait 5",
            "click Delete sealife", "print");
        Assert.Contains("Error: Error while Downloading Data: HTTP/1.1 404 Not Found\n", output);
        Assert.False(File.Exists(phone.BundlePath("sealife")));
        Assert.Contains("Failed to load AssetBundle!\n", output);
        // The harness reports this line when a click names a button that is not active in the
        // given row, so deleting an uninstalled bundle does nothing.
        Assert.Contains("No active button Delete in the row of sealife\n", output);
        var screen = Screens(output)[0];
        Assert.Equal("", Children(screen, "ImageTarget_Rocket"));
        // Even though space failed to load, its row is expected under Installed with Delete, while
        // nothing is unpacked under its target.
        Assert.Equal("Installed space Delete New sealife Download ProgressBar (inactive)", Menu(screen));
    }
}
