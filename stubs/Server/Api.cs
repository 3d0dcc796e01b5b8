// Part of the stand-in for the app's web API: the reply envelope and the route helper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    // The envelope every call answers: {"ReturnCode":1,"Message":"OK","Data":...}.
    public sealed class Reply
    {
        public int ReturnCode { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        public static Reply Ok(object data)
        {
            return new Reply { ReturnCode = 1, Message = "OK", Data = data };
        }

        // A failure the contract names ("001".."004").
        public static Reply Fail(string message)
        {
            return new Reply { ReturnCode = 0, Message = message, Data = null };
        }
    }

    // One API call: the request body, the address the caller used, its user token.
    public sealed class Call
    {
        public JsonElement Body { get; set; }
        public string BaseUrl { get; set; }
        public string UserToken { get; set; }
    }

    public static class Api
    {
        // Names as written (PascalCase), Chinese text left readable.
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // Maps POST /api/{name} to a handler that takes the call and gives the reply.
        // An empty body reaches the handler as a JSON null.
        public static void Map(IEndpointRouteBuilder app, string name, Func<Call, Reply> handler)
        {
            app.MapPost("/api/" + name, async (HttpContext context) =>
            {
                string text;
                using (StreamReader reader = new StreamReader(context.Request.Body))
                {
                    text = await reader.ReadToEndAsync();
                }
                JsonElement body;
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(text) ? "null" : text))
                    {
                        body = doc.RootElement.Clone();
                    }
                }
                catch (JsonException)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                Call call = new Call { Body = body, BaseUrl = BaseUrl(context), UserToken = context.Request.Headers["UserToken"] };
                await context.Response.WriteAsJsonAsync(handler(call), Json);
            });
        }

        // Maps POST /api/{name} to a handler of a form upload (multipart/form-data): the "File" part reaches it
        // as bytes (null when absent), the other fields as the call's Body (a JSON object of strings).
        public static void MapForm(IEndpointRouteBuilder app, string name, Func<Call, byte[], Reply> handler)
        {
            app.MapPost("/api/" + name, async (HttpContext context) =>
            {
                if (!context.Request.HasFormContentType)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                IFormCollection form = await context.Request.ReadFormAsync();
                byte[] bytes = null;
                if (form.Files["File"] != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        await form.Files["File"].CopyToAsync(stream);
                        bytes = stream.ToArray();
                    }
                }
                Dictionary<string, string> fields = form.Keys.ToDictionary(k => k, k => form[k].ToString());
                Call call = new Call { Body = JsonSerializer.SerializeToElement(fields), BaseUrl = BaseUrl(context), UserToken = form["UserToken"] };
                await context.Response.WriteAsJsonAsync(handler(call, bytes), Json);
            });
        }

        // The server's address as the caller reached it, with a trailing slash.
        public static string BaseUrl(HttpContext context)
        {
            return context.Request.Scheme + "://" + context.Request.Host + "/";
        }

        // A field of the request as a string (numbers too); null when absent.
        public static string Str(JsonElement body, string name)
        {
            if (body.ValueKind != JsonValueKind.Object || !body.TryGetProperty(name, out JsonElement value))
            {
                return null;
            }
            switch (value.ValueKind)
            {
                case JsonValueKind.String: return value.GetString();
                case JsonValueKind.Number: return value.GetRawText();
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                default: return null;
            }
        }

        // A field of the request as an int (numeric strings too); fallback when absent or not a number.
        public static int Int(JsonElement body, string name, int fallback = 0)
        {
            int result;
            return int.TryParse(Str(body, name), out result) ? result : fallback;
        }
    }
}
