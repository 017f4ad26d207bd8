/*
 * Provides loopback endpoints and scene helpers shared by the panel and karaoke tests, and drives
 * SystemProfilerUI, NORTERA and VellaNoLicenseManager against them. OnPort finds a free port and
 * either starts a listener there or keeps a bound, non-listening socket so requests are refused.
 * StandIn also routes the scripts' fixed licensing and speed-test hosts to that URL through
 * UNITY_HOSTS. Send and RunUntil step the scene in 0.1 s runs until a request's busy state ends.
 * The tests then compare exact screen lines against the servers' replies, the attempt blocking and
 * the unlicensed overlay.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Servers;
using UnityEngine;
using Xunit;

// Jobs 20, 24 and 25: the profiler's speed test and the two licence panels, against stubs/Servers.
public class PanelTests
{
    // A loopback port for start (another one if someone took it meanwhile); without start it stays bound, never
    // listening, so requests to it are refused.
    internal static IDisposable OnPort(Func<int, IDisposable> start, out string url)
    {
        // The loop has no bound of its own; it ends by returning, or when start throws on the
        // sixth try.
        for (int i = 0; ; i++)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Binding to port 0 lets the OS pick a free loopback port.
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)socket.LocalEndPoint).Port;
            url = "http://127.0.0.1:" + port;
            if (start == null && !url.Contains("429")) return socket; // NORTERA takes "429" anywhere in an error as a block
            // The probe socket is released so start can bind the same port.
            socket.Dispose();
            // A refusing port whose URL contains "429" is discarded, and a new one is drawn.
            if (start == null) continue;
            // If the port was taken between release and start, HttpListenerException is caught and
            // retried for i = 0 to 4; on the sixth failure it propagates.
            try { return start(port); }
            catch (HttpListenerException) when (i < 5) { }
        }
    }

    // The stand-in servers (up: false, a refusing port), with the scripts' fixed hosts sent there.
    internal static IDisposable StandIn(out string url, bool up = true)
    {
        // This is StandInServer on the port when up, otherwise the held socket, which refuses
        // connections.
        var held = OnPort(up ? p => new StandInServer(p) : null, out url);
        // Both host names map to the same URL, in space-separated name=url pairs.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", $"licensing.example={url} speedtest.example={url}");
        return held;
    }

    internal static void RunUntil(Scene scene, Func<bool> done, int tries = 100)
    {
        // Each try runs 0.1 s. The final assert prints the whole screen when the condition never
        // became true.
        for (int i = 0; i < tries && !done(); i++) scene.Command("run 0.1");
        Assert.True(done(), string.Join("\n", Engine.Screen));
    }

    // Clicks a button that sends a request, then plays until the reply is in (busy: the script's loading state).
    internal static void Send(Scene scene, string button, Func<bool> busy)
    {
        scene.Command("click " + button);
        // The busy state must already show right after the click, before any time has passed.
        Assert.True(busy());
        RunUntil(scene, () => !busy());
    }

    /// <summary>
    /// This watches accountState for login requests and licenseState for everything else.
    /// </summary>
    static Func<bool> Loading(Scene scene, bool login = false) =>
        () => (login ? scene.Get<NORTERA>().accountState : scene.Get<NORTERA>().licenseState) == NORTERA.AuthState.Loading;

    static Scene Nortera()
    {
        // Clearing PlayerPrefs keeps one test's saved values, such as VELLANO_Serial, out of the
        // next.
        PlayerPrefs.DeleteAll();
        var scene = new Scene(TextWriter.Null, "NORTERA");
        scene.Command("run 0.1");
        scene.Command("type SerialField ABC-1");
        return scene;
    }

    [Fact]
    public void Job20_SystemProfiler_ShowsReadoutsAndSpeedTestResult()
    {
        using var servers = StandIn(out _);
        var scene = new Scene(TextWriter.Null, "SystemProfilerUI");
        scene.Command("run 1");
        Assert.Contains("Label: DormeLor Benchmark 3D FPS: 60", Engine.Screen);
        // The CPU label must carry a name after its prefix.
        Assert.Contains(Engine.Screen, l => l.StartsWith("Label: CPU: ") && l.Length > 12);
        Assert.Contains(Engine.Screen, l => Regex.IsMatch(l, @"^Label: System RAM: \d+\.\d\d GB$"));
        // A drive line needs two figures in TB with two decimals; otherwise the no-drives message
        // is accepted.
        Assert.Contains(Engine.Screen, l => Regex.IsMatch(l, @"^Label: .*: \d+\.\d\d TB \d+\.\d\d TB$|No accessible drives"));

        scene.Command("click Run Test");
        Assert.Contains("Label: Testing download...", Engine.Screen);
        // A hundredth of a second in, the Run Test button is hidden and a percentage label shows
        // progress.
        scene.Command("run 0.01");
        Assert.DoesNotContain(Engine.Screen, l => l.Contains("Run Test"));
        Assert.Contains(Engine.Screen, l => Regex.IsMatch(l, @"^Label: \d+%$"));
        RunUntil(scene, () => Engine.Screen.Any(l => l.StartsWith("Label: ↓")), 300);
        // Both rates must be nonzero, shown with two decimals.
        Assert.Contains(Engine.Screen, l => Regex.IsMatch(l, @"^Label: ↓ \d+\.\d\d MB/s  ↑ \d+\.\d\d MB/s$") && !l.Contains(" 0.00 "));
        Assert.Contains("Button: ▶ Run Test", Engine.Screen);
    }

    [Fact]
    public void Job20_SystemProfiler_ServerDown_ShowsDownloadErrorAndOffersTheTestAgain()
    {
        using var down = StandIn(out _, up: false);
        var scene = new Scene(TextWriter.Null, "SystemProfilerUI");
        scene.Command("click Run Test");
        // A refused download shows its error, and the upload test never starts.
        RunUntil(scene, () => Engine.Screen.Any(l => l.StartsWith("Label: DL Error: ")));
        Assert.DoesNotContain(Engine.Screen, l => l.Contains("Testing upload") || l.Contains("↓"));
        Assert.Contains("Button: ▶ Run Test", Engine.Screen);
    }

    [Fact]
    public void Job24_NORTERA_ActivationIsRefusedWithTheServersReason()
    {
        using var servers = StandIn(out _);
        var scene = Nortera();
        Assert.Contains("Box: ⚠️ Missing step: License", Engine.Screen);
        Assert.Contains("TextField[SerialField]: ABC-1", Engine.Screen);
        Send(scene, "Activate Serial", Loading(scene));
        Assert.Equal(NORTERA.AuthState.Error, scene.Get<NORTERA>().licenseState);
        Assert.Contains("Box: ❌ Unknown serial: ABC-1", Engine.Screen);
        Assert.Contains("Button: ✨ Activate Serial", Engine.Screen);
        Assert.Contains("Box: ⚠️ Missing step: License", Engine.Screen);
        Assert.DoesNotContain(Engine.Screen, l => l.Contains("Reset") || l.Contains("FULL ACCESS"));
        // Help Center is checked through the logged OpenURL call rather than the screen.
        Assert.Contains("OpenURL https://licensing.example/help", EffectsKit.Log(() => scene.Command("click Help Center")));
    }

    [Fact]
    public void Job24_NORTERA_LoginIsRefusedWithTheServersReason()
    {
        using var servers = StandIn(out _);
        var scene = Nortera();
        scene.Command("type PhoneField +15550001");
        scene.Command("type PassField secret");
        Assert.Contains("PasswordField[PassField]: ******", Engine.Screen);
        Send(scene, "Login with Phone", Loading(scene, login: true));
        Assert.Equal(NORTERA.AuthState.Error, scene.Get<NORTERA>().accountState);
        Assert.Equal(NORTERA.AuthState.Inactive, scene.Get<NORTERA>().licenseState);
        Assert.Contains("Box: ❌ Unknown account: +15550001", Engine.Screen);
    }

    [Fact]
    public void Job24_NORTERA_FourthActivationInARow_IsBlocked24hWithTheButtonDisabled()
    {
        using var servers = StandIn(out _);
        var scene = Nortera();
        // Four activation requests in a row; the fourth puts the licence into Blocked.
        for (int i = 0; i < 4; i++) Send(scene, "Activate Serial", Loading(scene));
        Assert.Equal(NORTERA.AuthState.Blocked, scene.Get<NORTERA>().licenseState);
        Assert.Contains("Box: ⏳ Blocked 24h", Engine.Screen);
        Assert.Contains("Button: ✨ Activate Serial (disabled)", Engine.Screen);
        // Calling the handler directly while blocked leaves the state Blocked.
        scene.Command("call NORTERA.OnActivateLicense");
        Assert.Equal(NORTERA.AuthState.Blocked, scene.Get<NORTERA>().licenseState);
    }

    [Fact]
    public void Job24_NORTERA_SerialKeptInPlayerPrefs_IsShownAndSentAfterARestart()
    {
        using var servers = StandIn(out _);
        PlayerPrefs.DeleteAll();
        // A serial saved under VELLANO_Serial before the scene opens fills the field and is the
        // one sent.
        PlayerPrefs.SetString("VELLANO_Serial", "KEPT-7");
        var scene = new Scene(TextWriter.Null, "NORTERA");
        scene.Command("run 0.1");
        Assert.Contains("TextField[SerialField]: KEPT-7", Engine.Screen);
        Send(scene, "Activate Serial", Loading(scene));
        Assert.Contains("Box: ❌ Unknown serial: KEPT-7", Engine.Screen);
    }

    [Fact]
    public void Job24_NORTERA_GlitchOverlayAfter60sUnlicensed()
    {
        // No servers are set up, since the overlay depends only on time spent unlicensed.
        var scene = Nortera();
        // At 59 s there is no overlay yet; at 61 s the glitch texture and three UNLICENSED COPY
        // labels are drawn.
        scene.Command("run 59");
        Assert.DoesNotContain(Engine.Screen, l => l.Contains("UNLICENSED COPY") || l.StartsWith("Texture: white"));
        scene.Command("run 2");
        Assert.Contains("Texture: white 4x4 with Custom/UnlicensedGlitch", Engine.Screen);
        Assert.Equal(3, Engine.Screen.Count(l => l.StartsWith("Label: UNLICENSED COPY")));
    }

    [Fact]
    public void Job24_NORTERA_ServersDown_ActivationShowsTheConnectionFailure()
    {
        using var down = StandIn(out _, up: false);
        var scene = Nortera();
        Send(scene, "Activate Serial", Loading(scene));
        Assert.Equal(NORTERA.AuthState.Error, scene.Get<NORTERA>().licenseState);
        // A refused connection is reported as HTTP 0 followed by a non-empty reason.
        Assert.Contains(Engine.Screen, l => l.StartsWith("Box: ❌ HTTP 0: ") && l.Length > 16);
        Assert.Contains("Button: ✨ Activate Serial", Engine.Screen);
    }

    static Scene VellaNo()
    {
        PlayerPrefs.DeleteAll();
        var scene = new Scene(TextWriter.Null, "VellaNoLicenseManager");
        scene.Command("run 0.1");
        return scene;
    }

    /// <summary>
    /// Busy is read from the verifying label, since this script exposes no state enum to the tests.
    /// </summary>
    static bool VellaNoBusy() => Engine.Screen.Contains("Label: Verifying credentials...");

    static void FillVellaNo(Scene scene)
    {
        // The field name is quoted because it contains spaces and a comma.
        scene.Command("type \"e.g., COOL-XXXX-XXXX-XXXXField\" COOL-1");
        scene.Command("type you@email.comField Me@Example.com");
        scene.Command("type PassField pw");
    }

    [Fact]
    public void Job25_VellaNo_StartsInDemo_ActivationIsRefusedWithTheServersError()
    {
        using var servers = StandIn(out _);
        var scene = VellaNo();
        Assert.Contains("Box: ⚠️ You're in Demo. Activate to unlock full features.", Engine.Screen);
        Assert.Contains("Button: ✨ ACTIVATE FULL ACCESS (disabled)", Engine.Screen);
        FillVellaNo(scene);
        Assert.Contains("TextField[e.g., COOL-XXXX-XXXX-XXXXField]: COOL-1", Engine.Screen);
        Assert.Contains("Button: ✨ ACTIVATE FULL ACCESS", Engine.Screen);
        Send(scene, "ACTIVATE", VellaNoBusy);
        Assert.Contains("Box: ❌ Unknown serial: COOL-1", Engine.Screen);
        // The email is shown lowercased after the request.
        Assert.Contains("TextField[you@email.comField]: me@example.com", Engine.Screen);
        // A refused activation adds neither the Verify Status nor the Switch Account option.
        Assert.DoesNotContain(Engine.Screen, l => l.Contains("Verify Status") || l.Contains("Switch Account"));
    }

    [Fact]
    public void Job25_VellaNo_EmptyField_AsksToFillInAllFields()
    {
        using var servers = StandIn(out _);
        var scene = VellaNo();
        scene.Command("type \"e.g., COOL-XXXX-XXXX-XXXXField\" COOL-1");
        // Only the serial is filled, and OnActivate is called directly because the button stays
        // disabled.
        scene.Command("call VellaNoLicenseManager.OnActivate");
        scene.Command("run 0.1");
        Assert.Contains("Box: Please fill in all fields to continue.", Engine.Screen);
    }

    [Fact]
    public void Job25_VellaNo_FourthActivationInARow_IsBlockedWithTheButtonDisabled()
    {
        using var servers = StandIn(out _);
        var scene = VellaNo();
        FillVellaNo(scene);
        // Four activations in a row; the fourth is blocked and disables the button.
        for (int i = 0; i < 4; i++) Send(scene, "ACTIVATE", VellaNoBusy);
        Assert.Contains("Box: Too many attempts. Blocked for 24 hours.", Engine.Screen);
        Assert.Contains("Button: ✨ ACTIVATE FULL ACCESS (disabled)", Engine.Screen);
    }
}
