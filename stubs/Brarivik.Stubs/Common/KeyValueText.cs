// Stand-in for the maker's common types: the "key=value;..." text that device answers carry.
using System.Collections.Generic;
using System.Linq;

namespace Brarivik.Common.Types
{
    /// <summary>
    /// Fields as "key=value" separated by ';', the same form as the device stand-in's devices.txt.
    /// </summary>
    public static class KeyValueText
    {
        public static string Encode(IEnumerable<KeyValuePair<string, string>> fields)
        {
            return string.Join(";", fields.Select(f => f.Key + "=" + f.Value));
        }

        public static Dictionary<string, string> Decode(string text)
        {
            var fields = new Dictionary<string, string>();
            foreach (var part in text.Split(';').Where(p => p.Contains("=")))
            {
                var i = part.IndexOf('=');
                fields[part.Substring(0, i).Trim()] = part.Substring(i + 1).Trim();
            }
            return fields;
        }
    }
}
