// Stand-in for the cookie helper library UnityCookies: ParseCookies reads the cookies that a finished
// request was sent (its Set-Cookie response headers) into name -> value. Several Set-Cookie headers
// arrive joined by commas; the attributes after each cookie (path, expires ...) are left out.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class UnityCookies
{
    static readonly Regex Cookie = new Regex(@"(?:^|[,\n])\s*([^=;,\s]+)=([^;\n]*?)\s*(?=;|\n|,\s*[^=;,\s]+=|$)");

    public static Dictionary<string, string> ParseCookies(WWW www)
    {
        var cookies = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> header in www.responseHeaders)
        {
            if (!string.Equals(header.Key, "Set-Cookie", StringComparison.OrdinalIgnoreCase)) continue;
            foreach (Match m in Cookie.Matches(header.Value))
                cookies[m.Groups[1].Value] = m.Groups[2].Value;
        }
        return cookies;
    }
}
