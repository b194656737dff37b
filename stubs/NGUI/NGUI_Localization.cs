// Stand-in for NGUI (Tasharen's UI plug-in): Localization.Get, reading the project's Resources/Localization.txt (NGUI's CSV form: `KEY,English` then `KEY,value` lines).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class Localization
{
    static Dictionary<string, string> mDictionary;

    public static string Get(string key)
    {
        if (key == null) return null;
        if (mDictionary == null) mDictionary = Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt"));
        string value;
        return mDictionary.TryGetValue(key, out value) ? value : key;
    }

    static Dictionary<string, string> Load(string path)
    {
        var dict = new Dictionary<string, string>();
        if (!File.Exists(path)) return dict;
        string[] lines = File.ReadAllLines(path, Encoding.UTF8);
        for (int i = 1; i < lines.Length; i++)   // line 0: KEY,English
        {
            List<string> fields = SplitCsv(lines[i]);
            if (fields.Count < 2 || fields[0].Length == 0) continue;
            dict[fields[0]] = fields[1].Replace("\\n", "\n");
        }
        return dict;
    }

    // One CSV line: commas separate fields; a field in double quotes may hold commas and "" for a quote.
    static List<string> SplitCsv(string line)
    {
        var fields = new List<string>();
        var sb = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else sb.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { fields.Add(sb.ToString()); sb.Clear(); }
            else sb.Append(c);
        }
        fields.Add(sb.ToString());
        return fields;
    }
}
