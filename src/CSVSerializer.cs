/*
 * Turns CSV text into an array of objects of a given type by matching header names to field names
 * through reflection. ParseCSV splits the text into rows of cells. CreateArray treats the first
 * row as the header and builds one instance for each later row, and SetValue converts each cell to
 * its field's type. Empty cells leave the field at its default, and bad cells surface as the
 * exceptions thrown by Enum.Parse, Convert.ChangeType or Convert.ToBoolean.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class CSVSerializer : MonoBehaviour
{
    public static object[] Deserialize(string text, Type _type, char separator = ',')
    {
        // The typed array from CreateArray is boxed element by element into object[], so callers
        // cast each entry back to the requested type.
        return ((Array)CreateArray(_type, ParseCSV(text, separator))).Cast<object>().ToArray();
    }

    private static object CreateArray(Type type, List<string[]> rows)
    {
        // Row 0 is the header, so three rows yield an array of two objects; text with no rows
        // makes the length -1 and this call throws.
        Array arr = Array.CreateInstance(type, rows.Count - 1);
        Dictionary<string, int> table = new Dictionary<string, int>();

        for (int c = 0; c < rows[0].Length; c++)
        {
            string name = rows[0][c];
            if (string.IsNullOrWhiteSpace(name))
                continue;
            string name2 = ""; // columm name with all lowercase letter.
            for (int i = 0; i < name.Length; i++)
            {
                // Lowercases letters and drops every other character, so a header "Max_HP" is also
                // indexed as "maxhp".
                if ((name[i] >= 'a' && name[i] <= 'z') || (name[i] >= '0' && name[i] <= '9'))
                    name2 += name[i];
                else if (name[i] >= 'A' && name[i] <= 'Z')
                    name2 += (char)(name[i] - 'A' + 'a');
            }

            // Add throws on a repeated raw header name; the normalised alias is added only when it
            // is free, so the first column to produce it keeps it.
            table.Add(name, c);

            if (!table.ContainsKey(name2))
                table.Add(name2, c);
        }

        for (int i = 1; i < rows.Count; i++)
        {
            object o = Create(rows[i], table, type);
            arr.SetValue(o, i - 1);
        }

        return arr;
    }

    private static object Create(string[] cols, Dictionary<string, int> table, Type type)
    {
        object o = Activator.CreateInstance(type);

        FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        foreach (FieldInfo f in fields)
        {
            // The lookup uses the exact field name, so a column matches a field only by identical
            // spelling, or through its alias when the field name is all lowercase letters and
            // digits.
            if (table.ContainsKey(f.Name))
            {
                int col = table[f.Name];
                // A short row leaves its trailing fields at their defaults.
                if (col < cols.Length)
                    SetValue(o, f, cols[col]);
            }
            else
                Debug.LogError("没有对应的 field " + f.Name);
        }

        return o;
    }

    //解析每一个单元(cell)
    //空串为跳过
    private static void SetValue(object v, FieldInfo fieldinfo, string value)
    {
        if (value == null || value == "")
            return;

        if (fieldinfo.FieldType.IsArray == true)
        {
            Type classType = fieldinfo.FieldType.GetElementType();
            // Array cells are split on ',' without trimming, so with the default separator the
            // list must be quoted in the CSV, e.g. "1,2,3" for an int[]; enum elements are parsed
            // by name.
            string[] spArray = value.Split(',');
            Array values = Array.CreateInstance(classType, spArray.Length);
            for (int i = 0; i < spArray.Length; i++)
            {
                if (classType == typeof(string))
                {
                    values.SetValue(spArray[i], i);
                }
                else
                {
                    object seVal;
                    if(classType.IsEnum)
                    {
                        seVal = Enum.Parse(classType, spArray[i]);
                    }
                    else
                    {
                        seVal = Convert.ChangeType(spArray[i], classType, CultureInfo.InvariantCulture);
                    }
                    values.SetValue(seVal, i);
                }
            }//end for
            fieldinfo.SetValue(v, values);
        }
        else if (fieldinfo.FieldType.IsEnum == true)
        {
            fieldinfo.SetValue(v, Enum.Parse(fieldinfo.FieldType, value.ToString()));
        }
        else
        {
            if (value.IndexOf('.') != -1)    //Fix data like '5.000'
            {
                if (fieldinfo.FieldType == typeof(int) ||
                    fieldinfo.FieldType == typeof(long) ||
                    fieldinfo.FieldType == typeof(short))
                {
                    // A dotted value for an integer field is parsed as float and converted back;
                    // Convert rounds to the nearest integer with ties to even, so "5.000" gives 5
                    // and "2.5" gives 2.
                    float v2 = (float)Convert.ChangeType(value, typeof(float), CultureInfo.InvariantCulture);
                    fieldinfo.SetValue(v, Convert.ChangeType(v2, fieldinfo.FieldType));
                    return;
                }
            }

            if (fieldinfo.FieldType == typeof(bool))
            {
                // "0" and "1" map to false and true; any other text must read True or False in
                // some casing, or Convert.ToBoolean throws a FormatException.
                switch (value.ToLower())
                {
                    case "false":
                    case "0":
                        value = bool.FalseString;
                        break;
                    case "true":
                    case "1":
                        value = bool.TrueString;
                        break;
                    default:
                        break;
                }
                bool b = Convert.ToBoolean(value);
                fieldinfo.SetValue(v, b);
            }
            else if (fieldinfo.FieldType == typeof(string))
            {
                fieldinfo.SetValue(v, value ?? string.Empty);
            }
            else
                fieldinfo.SetValue(v, Convert.ChangeType(value, fieldinfo.FieldType, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Works as a character-by-character state machine. Outside quotes, the separator closes a cell
    /// and CR or LF closes a row. Inside quotes, a backslash or a second quote before a quote gives
    /// one literal quote, and a backslash followed by n gives a newline.
    /// </summary>
    public static List<string[]> ParseCSV(string text, char separator = ',')
    {
        List<string[]> rows = new List<string[]>();
        List<string> cols = new List<string>();

        StringBuilder sb = new StringBuilder();

        bool quotes = false;

        for (int i = 0; i < text.Length; i++)
        {
            if (quotes)
            {
                if (text[i] == '\\' && i + 1 < text.Length && text[i + 1] == '\"')
                {
                    sb.Append('\"');
                    i++;
                }
                else if (text[i] == '\"' && i + 1 < text.Length && text[i + 1] == '\"')//double quotes
                {
                    sb.Append('\"');
                    i++;
                }
                else if (text[i] == '\\' && i + 1 < text.Length && text[i + 1] == 'n')
                {
                    sb.Append('\n');
                    i++;
                }
                else if (text[i] == '\"')//end quote
                {
                    cols.Add(sb.ToString());
                    sb = new StringBuilder();
                    quotes = false;

                    // Consumes the separator right after a closing quote, so the quoted cell is
                    // not followed by an extra empty cell.
                    if (i + 1 < text.Length && text[i + 1] == separator)//col separator after string quotation
                        i++;
                }
                else
                {
                    sb.Append(text[i]);
                }
            }
            else
            {
                if (text[i] == '\r' || text[i] == '\n')
                {
                    // An empty buffer is not added at a line end, so "a,b," yields two cells; the
                    // Count check keeps the LF of a CRLF pair, or a blank line, from adding an
                    // empty row.
                    if (sb.Length > 0)
                    {
                        cols.Add(sb.ToString());
                        sb = new StringBuilder();
                    }

                    if (cols.Count > 0)
                    {
                        rows.Add(cols.ToArray());
                        cols.Clear();
                    }
                }
                else if (text[i] == separator)
                {
                    cols.Add(sb.ToString());
                    sb = new StringBuilder();
                }
                else if (text[i] == '\"')
                {
                    quotes = true;
                }
                else
                {
                    sb.Append(text[i]);
                }
            }
        }

        // Flushes the last cell and row when the text does not end with a line break.
        if (sb.Length > 0)
            cols.Add(sb.ToString());

        if (cols.Count > 0)
            rows.Add(cols.ToArray());

        return rows;
    }
}
