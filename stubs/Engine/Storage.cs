// Stand-in for the Unity engine's storage: PlayerPrefs (a JSON file), Resources.Load (files beside the program) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Int and float settings kept as one JSON object in
    /// persistentDataPath/PlayerPrefs.json, read on first use and written on every Set.
    /// </summary>
    public static class PlayerPrefs
    {
        static JObject s_Values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static JObject Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
                }
                return s_Values;
            }
        }

        /// <summary>Forgets what was read, so the next call reads the file again (for hosts and tests that change persistentDataPath).</summary>
        public static void Reload()
        {
            s_Values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JToken value = Values[key];
            return value != null && value.Type == JTokenType.Integer ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JToken value = Values[key];
            return value != null && value.Type == JTokenType.Float ? (float)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, new JValue(value));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, new JValue(value));
        }

        static void Set(string key, JValue value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Values.ToString(Formatting.Indented));
        }
    }

    /// <summary>Text read from Resources/&lt;path&gt;.csv or .txt.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        /// <summary>
        /// A ScriptableObject is read from Resources/&lt;path&gt;.json beside the program (its
        /// serialized fields, by name), a TextAsset from Resources/&lt;path&gt;.csv or .txt.
        /// Returns null when there is no such file.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset))
            {
                foreach (string extension in new[] { ".csv", ".txt" })
                {
                    if (File.Exists(file + extension))
                    {
                        TextAsset asset = new TextAsset(File.ReadAllText(file + extension));
                        asset.name = Path.GetFileName(path);
                        return asset as T;
                    }
                }
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file + ".json"))
            {
                MethodInfo create = typeof(Resources).GetMethod("CreateScriptableObject", BindingFlags.Static | BindingFlags.NonPublic);
                T asset = (T)create.MakeGenericMethod(typeof(T)).Invoke(null, null);
                JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), asset, UnitySerialization.Settings);
                asset.name = Path.GetFileName(path);
                return asset;
            }
            return null;
        }

        static T CreateScriptableObject<T>() where T : ScriptableObject
        {
            return ScriptableObject.CreateInstance<T>();
        }
    }

    /// <summary>
    /// Newtonsoft settings that read and write what Unity serializes: every instance field that
    /// is public or marked [SerializeField] (private ones of base classes too), not static, not
    /// readonly, not [NonSerialized], and not a reference to an engine Object; no properties.
    /// JSON keys are the field names. Lists and objects in the JSON replace the field's value.
    /// </summary>
    internal class UnitySerialization : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnitySerialization(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> fields = new List<MemberInfo>();
            for (Type type = objectType; type != null && type != typeof(object) && !IsEngineObjectType(type); type = type.BaseType)
            {
                int insertAt = 0;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        && !field.IsNotSerialized && !field.IsInitOnly
                        && !typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        fields.Insert(insertAt++, field);
                    }
                }
            }
            return fields;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        static bool IsEngineObjectType(Type type)
        {
            return type.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(type);
        }
    }
}
