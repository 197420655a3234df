/*
 * Phone lets the tests drive the example program. It binds its HTTP server to a free loopback port
 * and runs Example.dll with the data directory and server URL as arguments. Commands go in on
 * standard input, and Run returns all of standard output. The static helpers cut that output into
 * printed screens and look up objects, children and logged values. PhoneTests gives each test its
 * own Phone, whose Dispose stops the server and deletes the directory.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>Runs the built example on a fresh DATA_DIR, with a bundle server of its own on 127.0.0.1
/// that answers each file it holds in two halves a second apart, and any other with 404.</summary>
public sealed class Phone : IDisposable
{
    readonly HttpListener server = new HttpListener();
    public readonly string DataDir = Directory.CreateTempSubdirectory().FullName, Url;
    public readonly Dictionary<string, string> Served = new Dictionary<string, string>();

    public Phone()
    {
        // Port 0 makes the OS choose a free port; the probe is stopped so that the HttpListener
        // can then bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        server.Prefixes.Add(Url);
        server.Start();
        // The task is discarded; the loop runs until Dispose stops the listener and the pending
        // GetContextAsync fails.
        _ = Serve();
    }

    async Task Serve()
    {
        while (true)
        {
            var context = await server.GetContextAsync();
            var response = context.Response;
            // AbsolutePath starts with "/", so dropping the first character turns "/space.unity3d"
            // into the "space.unity3d" key.
            if (Served.TryGetValue(context.Request.Url.AbsolutePath[1..], out var text))
            {
                var body = Encoding.UTF8.GetBytes(text);
                // The full length is announced first, so the client knows the total size while
                // only the first half has arrived; the 15-byte Space text goes out as 7 bytes,
                // then 8 a second later.
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body.AsMemory(0, body.Length / 2));
                await response.OutputStream.FlushAsync();
                await Task.Delay(1000);
                await response.OutputStream.WriteAsync(body.AsMemory(body.Length / 2));
            }
            else response.StatusCode = 404;
            response.Close();
        }
    }

    public string BundlePath(string name) => Path.Combine(DataDir, "AssetData", name + ".unity3d");

    public void Install(string name, string text)
    {
        // CreateDirectory does nothing if AssetData already exists, so several installs can share
        // it.
        Directory.CreateDirectory(Path.Combine(DataDir, "AssetData"));
        File.WriteAllText(BundlePath(name), text);
    }

    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), DataDir, Url }) start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        // Closing standard input marks the end of the commands, and ReadToEnd returns only once
        // the program closes its output; there is no timeout.
        process.StandardInput.Write(string.Join("\n", commands) + "\n");
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd();
    }

    /// <summary>
    /// Returns capture group 1 of every match, so each pattern passed in needs exactly one
    /// capturing group.
    /// </summary>
    public static string[] Logged(string output, string pattern) => Regex.Matches(output, pattern).Select(m => m.Groups[1].Value).ToArray();

    /// <summary>The screens that each `print` showed, in order.</summary>
    public static List<string[]> Screens(string output)
    {
        // Each "Scene:" line starts a screen; the following lines indented by two spaces belong to
        // it.
        var lines = output.Split('\n');
        return Enumerable.Range(0, lines.Length).Where(i => lines[i] == "Scene:")
            .Select(i => lines.Skip(i + 1).TakeWhile(l => l.StartsWith("  ")).ToArray()).ToList();
    }

    /// <summary>
    /// Matching the exact name, optionally followed by " (inactive)", then a colon or line end,
    /// keeps "Watermark" from matching "WatermarkSelfie"; First throws if no line matches.
    /// </summary>
    public static string Line(string[] screen, string name) =>
        screen.Select(l => l.Trim()).First(l => Regex.IsMatch(l, "^" + Regex.Escape(name) + @"( \(inactive\))?(:|$)"));

    public static bool Shown(string[] screen, string name) => !Line(screen, name).StartsWith(name + " (inactive)");

    /// <summary>The lines below an object, joined by " / ".</summary>
    public static string Children(string[] screen, string name)
    {
        // Finds the first line that starts with the name, then takes the lines that follow while
        // they are indented deeper; it gives "" when the next line is at the same depth.
        int at = Array.FindIndex(screen, l => l.Trim().StartsWith(name));
        int depth = screen[at].Length - screen[at].TrimStart().Length;
        return string.Join(" / ", screen.Skip(at + 1).TakeWhile(l => l.Length - l.TrimStart().Length > depth).Select(l => l.Trim()));
    }

    /// <summary>The download menu: its headers, and each row's bundle with the button it shows.</summary>
    public static string Menu(string[] screen) => string.Join(" ", Children(screen, "Downloads").Split(" / ")
        .Where(l => !Regex.IsMatch(l, @"^(Download|Delete) \(inactive\)"))
        .Select(l => Regex.Replace(l, @"^DownloadOption\(Clone\): text ""(.*)""$|:.*$", "$1")));

    public void Dispose()
    {
        server.Stop();
        Directory.Delete(DataDir, true);
    }
}

/// <summary>
/// xUnit creates a new test class instance for each test and disposes it afterwards, so no two
/// tests share a server, a data directory or served files.
/// </summary>
public abstract class PhoneTests : IDisposable
{
    protected readonly Phone phone = new Phone();
    public void Dispose() => phone.Dispose();
}
