// Stands in for the Qwen3-TTS speech server: speaks the line with espeak-ng and returns the WAV as a data URL.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.Json;

namespace Servers
{
    static class Speech
    {
        static readonly Dictionary<string, string> Voices = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Russian"] = "ru",
            ["English"] = "en",
            ["German"] = "de",
            ["French"] = "fr",
            ["Spanish"] = "es",
            ["Italian"] = "it",
            ["Portuguese"] = "pt",
            ["Chinese"] = "cmn",
            ["Japanese"] = "ja",
            ["Korean"] = "ko",
        };

        public static void Handle(HttpListenerContext ctx)
        {
            using var doc = JsonDocument.Parse(StandInServer.ReadBody(ctx.Request));
            var data = doc.RootElement.GetProperty("data");
            string line = data[0].GetString();
            string voice = Voices.GetValueOrDefault(data[2].GetString() ?? "", "en");
            string wav = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".wav");
            try
            {
                string failure = Speak(voice, wav, line);
                if (failure != null) StandInServer.Json(ctx.Response, 500, new { error = failure });
                else StandInServer.Json(ctx.Response, 200, new { data = new[] { "data:audio/wav;base64," + Convert.ToBase64String(File.ReadAllBytes(wav)) } });
            }
            finally
            {
                File.Delete(wav);
            }
        }

        static string Speak(string voice, string wav, string line)
        {
            var start = new ProcessStartInfo("espeak-ng") { RedirectStandardError = true };
            foreach (string arg in new[] { "-v", voice, "-w", wav, line }) start.ArgumentList.Add(arg);
            Process process;
            try { process = Process.Start(start); }
            catch (Exception e) { return "espeak-ng could not be started: " + e.Message; }
            using (process)
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) return $"espeak-ng exited with code {process.ExitCode}: {errors.Trim()}";
            }
            return File.Exists(wav) && new FileInfo(wav).Length > 0 ? null : "espeak-ng wrote no audio file";
        }
    }
}
