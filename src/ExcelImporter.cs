/*
 * Reads the first worksheet of an Open XML workbook through ExcelDataReader into string rows and
 * maps those rows onto objects of a given type by reflection. ReadExcelFrom(Type, path) gathers
 * every non-empty row including the header. CreateArray turns the header into a column lookup and
 * builds one instance per remaining row, and SetValue converts each cell string to its field's
 * type. Only public fields are filled, matched by exact header text or by a lowercased
 * letters-and-digits form of it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using System.Data;
using System.IO;
using ExcelDataReader;

//读取excel表单数据
public class ExcelImporter
{
    //创建同等于类的数组
    private static System.Object CreateArray(Type type, List<string[]> rows)
    {
        // There is one element per row after the header, so rows must hold at least the header at
        // index 0; with no rows the count is -1 and creation throws.
        Array array = Array.CreateInstance(type, rows.Count - 1);

        //创建数据映射字典
        Dictionary<string, int> table = new Dictionary<string, int>();
        for (int i = 0; i < rows[0].Length; ++i)
        {
            string title = rows[0][i];
            if (string.IsNullOrWhiteSpace(title))
                continue;

            // This form keeps only letters and digits and lowercases the letters; for example, the
            // header "Max HP_2" gives "maxhp2".
            string normaliseTitle = "";
            for (int j = 0; j < title.Length; j++)
            {
                if ((title[j] >= 'a' && title[j] <= 'z') || (title[j] >= '0' && title[j] <= '9'))
                    normaliseTitle += title[j];
                else if (title[j] >= 'A' && title[j] <= 'Z')
                    normaliseTitle += (char)(title[j] - 'A' + 'a');
            }

            // Add throws ArgumentException when a raw title is already a key; the normalized form
            // is added only if no earlier column claimed it, so the first column wins.
            table.Add(title, i);//记录列数以及对应的内容
            if (!table.ContainsKey(normaliseTitle))
                table.Add(normaliseTitle, i);
        }
        //创建一个和表单同层级的数据
        for (int i = 1; i < rows.Count; ++i)
        {
            System.Object obj = Create(rows[i], table, type);
            array.SetValue(obj, i - 1);//把新产生的数据放入数组里
        }
        return array;
    }

    private static System.Object Create(string[] cols, Dictionary<string, int> table, Type type)
    {
        foreach (var cell in table)
        {
            // Logs every key of the header lookup, once per row.
            Debug.Log("cell : " + cell.Key);
        }

        System.Object obj = System.Activator.CreateInstance(type);//根据传入的数值，创建或者获取对应的类型
        foreach (var fieldinfo in type.GetFields())//获取执行类型的所有属性
        {
            // Field names are looked up case-sensitively, so a field named maxhp matches a "Max
            // HP" column through the normalized key. Fields with no column are logged as errors
            // and keep their default.
            if (table.ContainsKey(fieldinfo.Name))
            {
                int index = table[fieldinfo.Name];
                // Rows shorter than the header leave the later fields at their default.
                if (index < cols.Length)//如果列下标在该行范围内
                {
                    SetValue(obj, fieldinfo, cols[index]);//那么就匹配数据
                }
            }
            else
            {
                Debug.LogError("没有对应的 field " + fieldinfo.Name);
            }
        }
        return obj;
    }

    //对于传入的类型数据，进行数据的识别
    private static void SetValue(System.Object v, System.Reflection.FieldInfo fieldinfo, string value)
    {
        // Empty cells leave the field at its default.
        if (value == null || value == "")
            return;
        if (fieldinfo.FieldType.IsArray)
        {
            Type eleType = fieldinfo.FieldType.GetElementType();
            // Array fields take comma-separated text; "1,2,3" becomes an int[] of three, each
            // piece converted on its own, and enum pieces are parsed by name or number.
            string[] values = value.Split(',');
            Array arr = Array.CreateInstance(eleType, values.Length);
            for (int i = 0; i < values.Length; ++i)
            {
                if (eleType == typeof(string))
                {
                    arr.SetValue(values[i], i);
                }
                else
                {
                    object o;
                    if (eleType.IsEnum)
                    {
                        o = Enum.Parse(eleType, values[i]);
                    }
                    else
                    {
                        o = Convert.ChangeType(values[i], eleType, CultureInfo.InvariantCulture);
                    }
                    arr.SetValue(o, i);
                }
            }
            fieldinfo.SetValue(v, arr);
        }
        else
        {
            if (fieldinfo.FieldType.IsEnum)
                fieldinfo.SetValue(v, Enum.Parse(fieldinfo.FieldType, value.ToString()));
            else
            {
                // Integer fields given decimal text go through float, and Convert rounds to the
                // nearest value, so "3.7" becomes 4.
                if (value.IndexOf('.') != -1)
                {
                    if (fieldinfo.FieldType == typeof(int) || fieldinfo.FieldType == typeof(long) || fieldinfo.FieldType == typeof(short))
                    {
                        var floatValue = (float)Convert.ChangeType(value, typeof(float), CultureInfo.InvariantCulture);
                        fieldinfo.SetValue(v, Convert.ChangeType(floatValue, fieldinfo.FieldType));
                        return;
                    }
                }
                if (fieldinfo.FieldType == typeof(bool))
                {
                    // Accepts "0" and "1" as well as true and false in any case; any other text
                    // goes to Convert.ToBoolean, which throws FormatException unless it parses as
                    // a boolean.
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
                    }
                    var boolValue = Convert.ToBoolean(value);
                    fieldinfo.SetValue(v, boolValue);
                }

                else if (fieldinfo.FieldType == typeof(string))
                    fieldinfo.SetValue(v, value ?? String.Empty);
                else
                    fieldinfo.SetValue(v, Convert.ChangeType(value, fieldinfo.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }

    //读取表单
    public static System.Object[] ReadExcelFrom(Type type, string path)
    {
        // The header row is kept because CreateArray needs it at index 0; the typed array is then
        // flattened to object[].
        return ((Array)CreateArray(type, ReadExcelFrom(path, true))).Cast<object>().ToArray();
    }

    //读取表单格式
    public static List<string[]> ReadExcelFrom(string path, bool includeFirstRow = false)
    {
        Int32 columnNum = 0, rowNum = 0;
        DataRowCollection collectionRow = ReadExcel(path, ref columnNum, ref rowNum);
        //存储读取的数据对象集合
        List<string[]> list = new List<string[]>();
        //依次读取每条数据并存入list集合
        for (int i = (includeFirstRow ? 0 : 1); i < rowNum; i++)
        {
            //检查是否为空行
            if (IsEmptyRow(collectionRow[i], columnNum))
                continue;

            //将单条数据转为字符串数组后存入list
            List<string> strlist = new List<string>();
            foreach (var s in collectionRow[i].ItemArray)
                strlist.Add(s.ToString());
            list.Add(strlist.ToArray());
        }
        return list;
    }

    static bool IsEmptyRow(DataRow row, int columnNum)
    {
        // A row counts as empty only if all of its first columnNum cells are DBNull.
        for (int j = 0; j < columnNum; j++)
        {
            if (!row.IsNull(j))
                return false;
        }
        return true;
    }

    static DataRowCollection ReadExcel(string path, ref Int32 columnNum, ref Int32 rowNum)
    {
        FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        IExcelDataReader excelReader = ExcelReaderFactory.CreateOpenXmlReader(fs);
        //读取sheet中的数据并保存到dataset中
        DataSet dataSet = excelReader.AsDataSet();
        //获得数据表单中的列数以及行数
        columnNum = dataSet.Tables[0].Columns.Count;
        rowNum = dataSet.Tables[0].Rows.Count;
        fs.Close();
        //获得表单中的数据
        return dataSet.Tables[0].Rows;
    }
}
