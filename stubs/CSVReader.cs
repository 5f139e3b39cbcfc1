/*
 * A small working replacement for the outside CSV script, written from its caller: it reads a
 * file and hands each non-empty line's fields, in order, to a delegate. A quoted field may hold
 * commas and line breaks and loses its quotes; "" inside quotes is one quote.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class CSVReader
{
    public delegate void ReadLineDelegate(int line_index, List<string> line);

    public static void LoadFromFile(string file_name, ReadLineDelegate line_reader)
    {
        string text = File.ReadAllText(file_name);
        var fields = new List<string>();
        var field = new StringBuilder();
        bool quoted = false, any = false;
        int index = 0;
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (quoted)
            {
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
                continue;
            }
            if (c == '"') { quoted = any = true; continue; }
            if (c == ',') { fields.Add(field.ToString()); field.Clear(); any = true; continue; }
            if (c == '\r') continue;
            if (c != '\n') { field.Append(c); any = true; continue; }
            if (any)
            {
                fields.Add(field.ToString());
                line_reader(index++, fields);
            }
            fields = new List<string>();
            field.Clear();
            any = false;
        }
    }
}
