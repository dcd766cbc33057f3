/*
 * Looks up one INI value in a single pass over the trimmed lines, tracking whether the latest
 * section header matches, and returns the first matching value or "error" when the file, section
 * or key is missing.
 */
using System;
using System.IO;

namespace inicls
{
    //INI 파일 읽기
    public static class IniControl
    {
        //[section]의 key 값, 파일·섹션·키가 없으면 "error"
        public static string getIni(string path, string section, string key)
        {
            string file = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(file)) return "error";

            bool inSection = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                // eq > 0 skips lines without '=' or with an empty key; section and key names
                // compare case-insensitively.
                if (inSection && eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return "error";
        }
    }
}
