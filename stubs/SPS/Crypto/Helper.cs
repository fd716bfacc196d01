// Stand-in for the maker's Helper: reads one attribute of a .NET-formatted distinguished name.
using System;
using System.Text;

namespace SPS.Crypto
{
    public static class Helper
    {
        // "CN=a, O=\"b, c\"" -> GetNameComponent(dn, "O") == "b, c"; "" if absent.
        public static string GetNameComponent(string DistinguishedName, string Rdn)
        {
            if (string.IsNullOrEmpty(DistinguishedName))
                return "";
            int i = 0;
            while (i < DistinguishedName.Length)
            {
                int equals = DistinguishedName.IndexOf('=', i);
                if (equals < 0)
                    break;
                string key = DistinguishedName.Substring(i, equals - i).Trim();
                StringBuilder value = new StringBuilder();
                bool quoted = false;
                for (i = equals + 1; i < DistinguishedName.Length; i++)
                {
                    char c = DistinguishedName[i];
                    if (c == '"')
                    {
                        if (quoted && i + 1 < DistinguishedName.Length && DistinguishedName[i + 1] == '"')
                            value.Append(DistinguishedName[++i]);
                        else
                            quoted = !quoted;
                    }
                    else if (!quoted && (c == ',' || c == '+' || c == ';'))
                        break;
                    else
                        value.Append(c);
                }
                i++;
                if (string.Equals(key, Rdn, StringComparison.OrdinalIgnoreCase))
                    return value.ToString().Trim();
            }
            return "";
        }
    }
}
