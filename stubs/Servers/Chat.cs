// Stands in for the LM Studio chat server: answers a lyrics prompt with short deterministic lines built from its words.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Servers
{
    static class Chat
    {
        static readonly string[] Templates = {
      "We sing of {0} tonight",
      "The {0} is calling us home",
      "Hold on to the {0} forever",
      "Under the {0} we stand together",
      "Every {0} turns into light",
    };

        public static void Handle(HttpListenerContext ctx)
        {
            using var doc = JsonDocument.Parse(StandInServer.ReadBody(ctx.Request));
            var root = doc.RootElement;
            string model = root.TryGetProperty("model", out var m) ? m.GetString() : null;
            string prompt = "";
            foreach (var message in root.GetProperty("messages").EnumerateArray())
                if (message.GetProperty("role").GetString() == "user") prompt = message.GetProperty("content").GetString();
            // The reply lacks the created time and usage counts an OpenAI-style LM Studio response
            // carries, and its text ignores the model named.
            StandInServer.Json(ctx.Response, 200, new
            {
                id = "chatcmpl-standin",
                @object = "chat.completion",
                model,
                choices = new[] { new { index = 0, message = new { role = "assistant", content = Lyrics(Request(prompt)) }, finish_reason = "stop" } },
            });
        }

        static string Request(string prompt)
        {
            int start = prompt.IndexOf("for: '");
            if (start < 0) return prompt;
            start += "for: '".Length;
            int end = prompt.IndexOf("'.", start);
            return end < 0 ? prompt : prompt.Substring(start, end - start);
        }

        static string Lyrics(string request)
        {
            var words = Regex.Matches(request, @"[\p{L}\p{N}]+").Select(w => w.Value.ToLowerInvariant()).ToList();
            string title = words.Count == 0 ? "Untitled Song" : string.Join(" ", words.Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
            int count = words.Count % 2 == 0 ? 4 : 5;
            if (words.Count == 0) words.Add("song");
            var lines = new List<string> { "TITLE: " + title };
            for (int i = 0; i < count; i++)
                lines.Add(string.Format(Templates[i % Templates.Length], words[i % words.Count]));
            return string.Join("\n", lines);
        }
    }
}
