// Stand-in for UniWebView: a message from the page, a URL "scheme://path?k=v&k2=v2" taken apart as
// UniWebView 2 does (path without its trailing '/', path and arguments url-decoded, the values of a
// repeated key joined by ',').
using System;
using System.Collections.Generic;

public struct UniWebViewMessage
{
    public string rawMessage { get; private set; }

    public string scheme { get; private set; }

    public string path { get; private set; }

    public Dictionary<string, string> args { get; private set; }

    internal UniWebViewMessage(string rawMessage)
        : this()
    {
        this.rawMessage = rawMessage;
        scheme = string.Empty;
        path = string.Empty;
        args = new Dictionary<string, string>();
        int mark = rawMessage.IndexOf("://", StringComparison.Ordinal);
        if (mark < 0)
        {
            return;
        }
        scheme = rawMessage.Substring(0, mark);
        string rest = rawMessage.Substring(mark + 3);
        int query = rest.IndexOf('?');
        path = Decode((query < 0 ? rest : rest.Substring(0, query)).TrimEnd('/'));
        if (query < 0)
        {
            return;
        }
        foreach (string pair in rest.Substring(query + 1).Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            string key = Decode(pair.Substring(0, eq));
            string value = Decode(pair.Substring(eq + 1));
            string old;
            args[key] = args.TryGetValue(key, out old) ? old + "," + value : value;
        }
    }

    // As Unity's WWW.UnEscapeURL: '+' is a space, %xx a UTF-8 byte.
    static string Decode(string s)
    {
        return Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
