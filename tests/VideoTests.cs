/*
 * Tests the Note9 target's video sequence. The tests read the Phone line, which reports two clips
 * and the animator's state, and the renderer lines of the two screens. Tracking the target starts
 * the first clip, and at 40 s it pauses while the second clip plays. Losing the target stops both
 * clips.
 */
using Xunit;
using static Phone;

public class VideoTests : PhoneTests
{
    [Fact]
    public void Note9PlaysThenDexAtFortySecondsThenNote9Resumes()
    {
        var screens = Screens(phone.Run("wait 1.1", "track ImageTarget_Note9 TRACKED", "wait 0.2", "print", "wait 41", "print", "wait 5", "print"));
        // Just after tracking starts, the first clip plays, the second is still at zero, and only
        // the 1920x1080 Note9 screen renders.
        Assert.Matches(@"^Phone: video playing at 0\.\d s, video stopped at 0\.0 s, animator ready=True waiting=False$", Line(screens[0], "Phone"));
        Assert.Equal("Note9Screen: renderer on showing 1920x1080", Line(screens[0], "Note9Screen"));
        Assert.Equal("DexScreen: renderer off showing 1280x720", Line(screens[0], "DexScreen"));
        // The pause point is allowed to be 40.0 or 40.1 s, to cover frame timing around the
        // 40-second switch.
        Assert.Matches(@"^Phone: video paused at 40\.[01] s, video playing at ", Line(screens[1], "Phone"));
        Assert.Equal("DexScreen: renderer on showing 1280x720", Line(screens[1], "DexScreen"));
        // After the second clip has played 5 s it pauses, the first clip resumes past 41 s, and
        // the Dex screen turns off again.
        Assert.Matches(@"^Phone: video playing at 41\.\d s, video paused at 5\.0 s", Line(screens[2], "Phone"));
        Assert.Equal("DexScreen: renderer off showing 1280x720", Line(screens[2], "DexScreen"));
    }

    [Fact]
    public void LosingTheMarkerStopsBothClipsAndWaits()
    {
        var screen = Screens(phone.Run("wait 1.1", "track ImageTarget_Note9 TRACKED", "wait 1", "track ImageTarget_Note9 NO_POSE", "print"))[0];
        // Both clips are back at 0.0 s and the animator is left waiting.
        Assert.Equal("Phone: video stopped at 0.0 s, video stopped at 0.0 s, animator ready=True waiting=True", Line(screen, "Phone"));
    }
}
