// Stands in for the licence and sign-in server, which knows no serials, tokens or accounts and always refuses.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;

namespace Servers
{
    sealed class Licence
    {
        readonly object gate = new object();
        string lastPath;
        int inARow;

        public void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            var fields = ReadFields(StandInServer.ReadBody(ctx.Request));
            bool blocked;
            lock (gate)
            {
                inARow = path == lastPath ? inARow + 1 : 1;
                lastPath = path;
                blocked = inARow >= 4;
            }
            if (blocked)
            {
                StandInServer.Json(ctx.Response, 429, new { status = "error", blocked = true, retry_after = 86400, error = "Too many attempts" });
                return;
            }
            StandInServer.Json(ctx.Response, 200, new { status = "error", activated = false, error = Reason(path, fields) });
        }

        static string Reason(string path, Dictionary<string, string> fields)
        {
            fields.TryGetValue("serial", out string serial);
            if (path == "/business/login.php")
            {
                fields.TryGetValue("phone", out string phone);
                return string.IsNullOrWhiteSpace(phone) ? "Phone number is empty" : "Unknown account: " + phone;
            }
            if (path == "/business/lm.php" && fields.ContainsKey("token")) return "Unknown token";
            return string.IsNullOrWhiteSpace(serial) ? "Serial is empty" : "Unknown serial: " + serial;
        }

        static Dictionary<string, string> ReadFields(string body)
        {
            var fields = new Dictionary<string, string>();
            try
            {
                using var doc = JsonDocument.Parse(body);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return fields;
                foreach (var property in doc.RootElement.EnumerateObject())
                    fields[property.Name] = property.Value.ValueKind == JsonValueKind.String
                      ? WebUtility.UrlDecode(property.Value.GetString())
                      : property.Value.GetRawText();
            }
            catch (JsonException) { }
            return fields;
        }
    }
}
