// Stand-in for the maker's global NetRoutines (checks and normalises an http(s) address).
using System;

public static class NetRoutines
{
    /// <summary>
    /// True when text is an absolute http or https URI ("http://" is assumed when no scheme is
    /// given); normalized receives it in canonical form. An empty text is valid only when
    /// allowEmpty is set.
    /// </summary>
    public static bool IsUriValid(string text, out string normalized, bool allowEmpty)
    {
        normalized = "";
        text = (text ?? "").Trim();
        if (text.Length == 0)
            return allowEmpty;
        if (!text.Contains("://"))
            text = "http://" + text;
        Uri uri;
        if (!Uri.TryCreate(text, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) || uri.Host.Length == 0)
            return false;
        normalized = uri.AbsoluteUri;
        return true;
    }
}
