/*
 * Reads and writes save objects as indented JSON files, using the serializer settings shared with
 * SaveDataContainer. It creates missing folders on write and returns null for a missing file on
 * read.
 */
using System;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// 存档文件读写：对象以 JSON 文本存入文件
/// </summary>
public static class IOHelper
{
    public static bool IsFileExists(string _path)
    {
        return File.Exists(_path);
    }

    public static void CreateDirectory(string _path)
    {
        if (!Directory.Exists(_path))
        {
            Directory.CreateDirectory(_path);
        }
    }

    public static void SetData(string _path, object _data)
    {
        string _dir = Path.GetDirectoryName(_path);
        // A bare file name has no directory part, so no folder is created.
        if (!string.IsNullOrEmpty(_dir))
        {
            CreateDirectory(_dir);
        }
        File.WriteAllText(_path, JsonConvert.SerializeObject(_data, Formatting.Indented, MMMobile.SaveDataContainer.JsonSetting));
    }

    public static object GetData(string _path, Type _type)
    {
        if (!File.Exists(_path))
        {
            return null;
        }
        // The result is returned as object, and callers cast it to the requested type.
        return JsonConvert.DeserializeObject(File.ReadAllText(_path), _type, MMMobile.SaveDataContainer.JsonSetting);
    }

    public static void DeletFile(string _path)
    {
        if (File.Exists(_path))
        {
            File.Delete(_path);
        }
    }
}
