/*
 * Updates a single key of an ini file and keeps every other line: the file is read and rewritten
 * whole in the system default encoding, and a missing file starts as an empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace core.Common
{
    public class IniHelper
    {
        /// <summary>
        /// Writes key=value into [section] of the ini file, creating the file, section or key.
        /// </summary>
        public static void SetValue(string section, string key, string value, string path)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path, Encoding.Default).ToList() : new List<string>();
            int start = lines.FindIndex(l => l.Trim() == "[" + section + "]");
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            int end = lines.FindIndex(start + 1, l => l.Trim().StartsWith("["));
            if (end < 0) end = lines.Count;
            // Only lines inside the section are searched; a key matches on its text before the
            // first '=', trimmed, and the first such line wins.
            int at = lines.FindIndex(start + 1, end - start - 1, l => l.Split('=')[0].Trim() == key);
            if (at < 0) lines.Insert(end, key + "=" + value);
            else lines[at] = key + "=" + value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, lines, Encoding.Default);
        }
    }
}
