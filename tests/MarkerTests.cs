/*
 * Tests how image-target status reaches the scene. Each track command reports a status for a named
 * target. The tests check the Shark's markerActive flag, the Specs canvas, the analytics events
 * and the log lines from a camera switch.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Phone;

public class MarkerTests : PhoneTests
{
    [Fact]
    public void TheSharkIsActiveWhileItsMarkerIsInView()
    {
        var screens = Screens(phone.Run("wait 1.1", "track ImageTarget_Shark TRACKED", "print", "track ImageTarget_Shark NO_POSE", "print",
            "track ImageTarget_Shark DETECTED", "print", "track ImageTarget_Shark NO_POSE", "track ImageTarget_Shark EXTENDED_TRACKED", "print"));
        // DETECTED, TRACKED and EXTENDED_TRACKED all count as in view, and only NO_POSE turns the
        // Shark's flag off.
        Assert.Equal(new[] { "True", "False", "True", "True" }, screens.Select(s => Logged(Line(s, "Shark"), "markerActive=(\\w+)")[0]));
    }

    [Fact]
    public void TheSpecsShowWhileTheirMarkerIsInView()
    {
        var screens = Screens(phone.Run("wait 1.1", "print", "track ImageTarget_Specs DETECTED", "print", "track ImageTarget_Specs NO_POSE", "print",
            "track ImageTarget_Specs TRACKED", "print", "track ImageTarget_Specs EXTENDED_TRACKED", "print"));
        Assert.Equal(new[] { false, true, false, true, true }, screens.Select(s => Shown(s, "SpecsCanvas")));
    }

    [Fact]
    public void TrackedMarkersSendAnEventAndDetectedOnesDoNot()
    {
        var output = phone.Run("wait 1.1", "track ImageTarget_Specs DETECTED", "track ImageTarget_Specs TRACKED",
            "track ImageTarget_Turtle DETECTED", "track ImageTarget_Turtle EXTENDED_TRACKED");
        // Only TRACKED and EXTENDED_TRACKED send an event, named after the target with "_event"
        // appended, so each marker logs once here.
        Assert.Equal(new[] { "ImageTarget_Specs_event", "ImageTarget_Turtle_event" }, Logged(output, "Analytics event: (.*)"));
    }

    [Fact]
    public void SwitchRestartsTheCameraOnTheOtherSide()
    {
        var output = phone.Run("click Switch", "click Switch");
        var restart = "CameraDevice: Stop\nCameraDevice: Deinit\nCameraDevice: Init {0}\nCameraDevice: Start, opens {0}\n"
            + "CameraDevice: SetFocusMode FOCUS_MODE_CONTINUOUSAUTO\n";
        // The camera starts on the back, so the first Switch restarts on the front and the second
        // returns to the back; comparing the whole output also proves that nothing else is
        // printed.
        Assert.Equal(string.Format(restart, "CAMERA_FRONT") + string.Format(restart, "CAMERA_BACK"), output);
    }
}
