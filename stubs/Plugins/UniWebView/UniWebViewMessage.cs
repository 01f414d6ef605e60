// Stand-in for the web view plug-in UniWebView's message: a page calls "uniwebview://path?key=value&..."
// and the web view hands it over parsed; Args holds the query's keys and values, unescaped.
using System;
using System.Collections.Generic;

public struct UniWebViewMessage
{
    public Dictionary<string, string> Args { get; }

    public UniWebViewMessage(string rawMessage)
    {
        Args = new Dictionary<string, string>();
        int query = rawMessage.IndexOf('?');
        if (query < 0) return;
        foreach (string pair in rawMessage.Substring(query + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
            string value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' ')) : "";
            Args[key] = value;
        }
    }
}
