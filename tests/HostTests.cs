/*
 * Tests the main screen without markers: the Menu and Info buttons toggling canvases and dimming
 * icons, which orientation panel is shown, and how the Shark turns over time. Each test reads the
 * printed scene through Phone's helpers.
 */
using System.Globalization;
using Xunit;
using static Phone;

public class HostTests : PhoneTests
{
    /// <summary>
    /// The icons that opening the menu dims to alpha 0.5 and closing it restores to alpha 1.
    /// </summary>
    static readonly string[] Icons = { "Menu", "Info", "Photo", "Switch", "Export" };

    [Fact]
    public void MenuOpensTheDownloadsAndDimsTheIconsThenCloses()
    {
        var screens = Screens(phone.Run("print", "click Menu", "print", "click Menu", "print"));
        Assert.False(Shown(screens[0], "Downloads"));
        Assert.True(Shown(screens[1], "Downloads"));
        Assert.All(Icons, icon => Assert.EndsWith("alpha 0.5", Line(screens[1], icon)));
        Assert.False(Shown(screens[2], "Downloads"));
        Assert.All(Icons, icon => Assert.EndsWith("alpha 1", Line(screens[2], icon)));
    }

    [Fact]
    public void InfoSwapsTheCanvasesAndCloseSwapsThemBack()
    {
        var screens = Screens(phone.Run("print", "click Info", "print", "click Close", "print"));
        Assert.Equal(new[] { true, false, true }, screens.Select(s => Shown(s, "UI")));
        Assert.Equal(new[] { false, true, false }, screens.Select(s => Shown(s, "InfoCanvas")));
    }

    [Fact]
    public void EachOrientationShowsItsPanelAlone()
    {
        // PortraitUpsideDown has no panel of its own and is expected to show the Portrait panel.
        var screens = Screens(phone.Run("print", "orientation LandscapeLeft", "print", "orientation LandscapeRight", "print",
            "orientation PortraitUpsideDown", "print"));
        var panels = new[] { "Portrait", "LandscapeLeft", "LandscapeRight" };
        Assert.Equal(new[] { "Portrait", "LandscapeLeft", "LandscapeRight", "Portrait" },
            screens.Select(s => string.Join(" ", panels.Where(p => Shown(s, p)))));
    }

    [Fact]
    public void TheSharkTurnsAtItsSpeedAboutY()
    {
        // Takes the Y angle from each Shark line; the invariant culture keeps "." as the decimal
        // point on any machine locale.
        var turns = Screens(phone.Run("print", "wait 1", "print", "wait 1", "print"))
            .Select(s => double.Parse(Logged(Line(s, "Shark"), @"rotation \(0, ([\d.]+), 0\)")[0], CultureInfo.InvariantCulture)).ToList();
        // One second of waiting should turn the Shark by about 90 degrees.
        Assert.InRange(turns[1] - turns[0], 89, 91);
        // Adding 360 before the modulo handles wrap-around: a 300 degree start and a 120 degree
        // end give (120 − 300 + 360) % 360 = 180.
        Assert.InRange((turns[2] - turns[0] + 360) % 360, 179, 181);
    }
}
