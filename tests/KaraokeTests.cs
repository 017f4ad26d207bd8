/*
 * Exercises OpenChatKaraoke end to end through its on-screen UI: typing a request, generating a
 * title and lyrics from a chat-completions endpoint, then singing line by line with a spoken clip
 * per line. The endpoint is either the StandIn server, a one-shot HttpListener that returns
 * crafted content, or a refusing port. Screen text is matched exactly, including emoji, and
 * RunUntil plays the scene in 0.1 s steps until a condition holds. The tests also cover the
 * empty-request warning, server failure, stopping mid-song and the tempo label.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static PanelTests;

// Job 26: OpenChatKaraoke against the stand-in chat and speech servers (espeak-ng).
public class KaraokeTests
{
    /// <summary>
    /// These are the four lyric lines the server is expected to supply, in singing order.
    /// </summary>
    static readonly string[] Lines = { "We sing of rock tonight", "The ballad is calling us home", "Hold on to the about forever", "Under the space we stand together" };

    // Both URLs always point at loopback (a dead port unless given), never at the script's LAN defaults.
    static Scene Karaoke(string url)
    {
        // TextWriter.Null discards the scene's own output, so assertions rely on Engine.Screen
        // only.
        var scene = new Scene(TextWriter.Null, "OpenChatKaraoke");
        scene.Command($"set OpenChatKaraoke.lmStudioUrl {url}/v1/chat/completions");
        scene.Command($"set OpenChatKaraoke.ttsApiUrl {url}/run/predict");
        // A short line delay keeps the singing tests within their step limits.
        scene.Command("set OpenChatKaraoke.lineDelay 0.1");
        // One short run lets the script build its UI before any command targets it.
        scene.Command("run 0.1");
        return scene;
    }

    static void Generate(Scene scene, string request = "rock ballad about space")
    {
        scene.Command("type InputField " + request);
        scene.Command("click Generate Song Lyrics");
        // This waits up to the default 100 steps of 0.1 s for the success message.
        RunUntil(scene, () => Engine.Screen.Any(l => l.StartsWith("Text: ✅ Song generated: ")));
    }

    /// <summary>
    /// This is the first screen line under the lyrics header; First throws if the lyrics are not
    /// shown.
    /// </summary>
    static string Lyrics => Engine.Screen.First(l => l.StartsWith("Text: 📝 FULL LYRICS:\n"));

    /// <summary>
    /// This builds the expected lyrics text with one line highlighted; Marked(Lines[0]) wraps "We
    /// sing of rock tonight" in &gt;&gt;&gt; and &lt;&lt;&lt; and leaves the other three plain.
    /// </summary>
    static string Marked(string line) => "Text: 📝 FULL LYRICS:\n" + string.Join("\n", Lines.Select(l => l == line ? ">>> " + l + " <<<" : l));

    [Fact]
    public void Job26_Karaoke_BuildsItsUi_GeneratesTitleAndLyricsFromTheChatServer()
    {
        using var servers = StandIn(out string url);
        var scene = Karaoke(url);
        Assert.Contains("Text: 🎤 AI KARAOKE - OpenChat 3.6 + Qwen3 TTS 🎵", Engine.Screen);
        Assert.Contains("Text: Ready! Request any song and AI will write lyrics + sing!", Engine.Screen);
        scene.Command("type InputField rock ballad about space");
        scene.Command("click Generate Song Lyrics");
        Assert.Contains("Text: 🎵 AI is writing lyrics for your song...", Engine.Screen);
        RunUntil(scene, () => Engine.Screen.Any(l => l.StartsWith("Text: ✅")));
        // The title is the request in title case.
        Assert.Contains("Text: ✅ Song generated: Rock Ballad About Space - Press 'Start Karaoke' to sing!", Engine.Screen);
        Assert.Contains("Text: 🎵 Song: Rock Ballad About Space", Engine.Screen);
        Assert.Equal("Text: 📝 FULL LYRICS:\n" + string.Join("\n", Lines), Lyrics);
    }

    [Fact]
    public void Job26_Karaoke_ParseLyrics_TakesTitle_StripsNumbering_DropsLineRowsAndLinesOf100Chars()
    {
        // The reply mixes CRLF and LF endings and a padded title. Numbering "1. " and "2 " must be
        // stripped, the row starting with "Line" dropped, the 100-character line dropped and the
        // 99-character line kept.
        string content = "TITLE:  Crafted Song \r\n1. First line\r\n2 Second line\nLine 3 text here\n" + new string('x', 100) + "\n" + new string('y', 99);
        using var chat = OnPort(port =>
        {
            // The listener answers only the first request, with a chat-completions body whose
            // single choice carries the content above.
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            listener.GetContextAsync().ContinueWith(t =>
            {
                var response = t.Result.Response;
                response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(new { choices = new[] { new { message = new { role = "assistant", content } } } }));
                response.Close();
            });
            return listener;
        }, out string url);
        var scene = Karaoke(url);
        Generate(scene, "anything");
        Assert.Contains("Text: 🎵 Song: Crafted Song", Engine.Screen);
        Assert.Equal($"Text: 📝 FULL LYRICS:\nFirst line\nSecond line\n{new string('y', 99)}", Lyrics);
    }

    [Fact]
    public void Job26_Karaoke_EmptyRequest_Warns()
    {
        // With up set to false the URL refuses connections, but the empty request is rejected
        // before any call is made.
        using var down = StandIn(out string url, up: false);
        var scene = Karaoke(url);
        scene.Command("click Generate Song Lyrics");
        Assert.Contains("Text: Please enter a song request!", Engine.Screen);
    }

    [Fact]
    public void Job26_Karaoke_ChatServerDown_ShowsFailure_KeepsSingingOffAndGenerateOn()
    {
        using var down = StandIn(out string url, up: false);
        var scene = Karaoke(url);
        scene.Command("type InputField rock");
        scene.Command("click Generate Song Lyrics");
        // This waits until the busy message has been replaced.
        RunUntil(scene, () => !Engine.Screen.Contains("Text: 🎵 AI is writing lyrics for your song..."));
        Assert.Contains("Text: ❌ Failed to generate song. Check LM Studio connection!", Engine.Screen);
        // With no song generated, Start Karaoke leaves the failure message unchanged.
        scene.Command("click Start Karaoke");
        Assert.Contains("Text: ❌ Failed to generate song. Check LM Studio connection!", Engine.Screen);
        // Generate is still enabled after a failure and shows the busy message again.
        scene.Command("click Generate Song Lyrics");
        Assert.Contains("Text: 🎵 AI is writing lyrics for your song...", Engine.Screen);
        RunUntil(scene, () => Engine.Screen.Contains("Text: ❌ Failed to generate song. Check LM Studio connection!"));
    }

    [Fact]
    public void Job26_Karaoke_Singing_HighlightsEachLineInTurnWithItsSpokenClip()
    {
        using var servers = StandIn(out string url);
        var scene = Karaoke(url);
        Generate(scene);
        var source = scene.Get<OpenChatKaraoke>().audioSource;
        scene.Command("click Start Karaoke");
        Assert.Contains("Text: 🎤 SINGING! Follow the highlighted lyrics! 🎤", Engine.Screen);
        AudioClip last = null;
        float since = 0, length = 0;
        foreach (string line in Lines)
        {
            // Each line must be highlighted while a new clip plays. The wait allows up to 300
            // steps (30 s), since every clip is fetched from the speech endpoint.
            RunUntil(scene, () => Lyrics == Marked(line) && source.isPlaying && source.clip != last, 300);
            Assert.Contains($"Text: 🎤 {line} 🎤", Engine.Screen);
            Assert.True(source.clip.length > 0.2f);
            // The previous line stayed up at least while its clip played (seen within 0.1 s of its start).
            Assert.True(Time.time - since >= length, $"{Time.time - since} < {length}");
            (last, since, length) = (source.clip, Time.time, source.clip.length);
        }
        // After the last line the finished message must appear within another 30 s.
        RunUntil(scene, () => Engine.Screen.Contains("Text: 🎉 SONG FINISHED! Great job! 🎉"), 300);
    }

    [Fact]
    public void Job26_Karaoke_Stop_EndsTheSongAndTheSound()
    {
        using var servers = StandIn(out string url);
        var scene = Karaoke(url);
        Generate(scene);
        var source = scene.Get<OpenChatKaraoke>().audioSource;
        scene.Command("click Start Karaoke");
        RunUntil(scene, () => source.isPlaying, 300);
        // Stop is clicked while the first clip plays. After 5 s the sound is off, both stop
        // messages show, and the first line is still highlighted.
        scene.Command("click Stop");
        scene.Command("run 5");
        Assert.False(source.isPlaying);
        Assert.Contains("Text: ✨ Stopped ✨", Engine.Screen);
        Assert.Contains("Text: ⏹️ Karaoke stopped.", Engine.Screen);
        Assert.Equal(Marked(Lines[0]), Lyrics);
    }

    [Fact]
    public void Job26_Karaoke_TempoSlider_UpdatesItsLabel()
    {
        using var down = StandIn(out string url, up: false);
        var scene = Karaoke(url);
        Assert.Contains("Text: 1.0x", Engine.Screen);
        // The label shows the slider value to one decimal, and the old label is gone.
        scene.Command("type Slider 2");
        Assert.Contains("Text: 2.0x", Engine.Screen);
        Assert.DoesNotContain("Text: 1.0x", Engine.Screen);
    }
}
