// Stand-in for Easy Save 2 (ES2): real storage, one JSON document per save file in persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Saves and loads values under names "file?tag=T". Each file is one JSON object in
/// Application.persistentDataPath mapping its tags to their values; values are written with the
/// same field rules as Unity's serialization.
/// </summary>
public static class ES2
{
    const string TAG_SEPARATOR = "?tag=";

    static readonly JsonSerializer s_Serializer = JsonSerializer.Create(UnitySerialization.Settings);

    public static void Save<T>(T data, string identifier)
    {
        string tag;
        string path = ParseIdentifier(identifier, out tag);
        JObject document = File.Exists(path) ? ReadDocument(path) : new JObject();
        document[tag] = JToken.FromObject(data, s_Serializer);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, document.ToString(Formatting.Indented));
    }

    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> data, string identifier)
    {
        Save<Dictionary<TKey, TValue>>(data, identifier);
    }

    public static T Load<T>(string identifier)
    {
        string tag;
        string path = ParseIdentifier(identifier, out tag);
        if (!File.Exists(path))
        {
            throw new ES2InvalidDataException("No save file " + path);
        }
        JToken value = ReadDocument(path)[tag];
        if (value == null)
        {
            throw new ES2InvalidDataException("No tag '" + tag + "' in " + path);
        }
        try
        {
            return value.ToObject<T>(s_Serializer);
        }
        catch (Exception e)
        {
            throw new ES2InvalidDataException("Tag '" + tag + "' in " + path + " is not a " + typeof(T).Name + ": " + e.Message);
        }
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier)
    {
        return Load<Dictionary<TKey, TValue>>(identifier);
    }

    /// <summary>Whether the file exists, or, with a tag, whether the file holds that tag.</summary>
    public static bool Exists(string identifier)
    {
        string tag;
        string path = ParseIdentifier(identifier, out tag);
        if (!File.Exists(path))
        {
            return false;
        }
        return tag == null || ReadDocument(path)[tag] != null;
    }

    /// <summary>Deletes the whole save file.</summary>
    public static void Delete(string identifier)
    {
        string tag;
        File.Delete(ParseIdentifier(identifier, out tag));
    }

    static string ParseIdentifier(string identifier, out string tag)
    {
        int separator = identifier.IndexOf(TAG_SEPARATOR, StringComparison.Ordinal);
        tag = separator < 0 ? null : identifier.Substring(separator + TAG_SEPARATOR.Length);
        string file = separator < 0 ? identifier : identifier.Substring(0, separator);
        return Path.Combine(Application.persistentDataPath, file);
    }

    static JObject ReadDocument(string path)
    {
        try
        {
            return JObject.Parse(File.ReadAllText(path));
        }
        catch (JsonException e)
        {
            throw new ES2InvalidDataException("Save file " + path + " cannot be read: " + e.Message);
        }
    }
}

/// <summary>Thrown when a save file or one of its tags cannot be read.</summary>
public class ES2InvalidDataException : Exception
{
    public ES2InvalidDataException(string message) : base(message)
    {
    }
}
