// Stand-in for the Unity engine: Resources and ScriptableObject. Resources.Load reads the game's
// data from Resources/<name>.json in the output folder and fills the public fields of a new
// instance (null when no data is shipped); a prefab or art that is not shipped is a blank
// placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        // Puts an asset (e.g. a prefab the host or a test built) where Resources.Load finds it.
        public static void Add(string path, Object asset)
        {
            loaded[path] = asset;
        }

        internal static void Reset()
        {
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            // Unity's one-argument Load returns whatever asset is at the path; this stub asks for
            // a GameObject instead.
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (File.Exists(file))
            {
                asset = (Object)Cloner.NewInstance(systemTypeInstance);
                Fill(asset, JsonDocument.Parse(File.ReadAllText(file)).RootElement);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                return null;
            }
            else if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                // A missing prefab or component gives a blank placeholder here, and other missing
                // types get a new blank instance below, where Unity returns null.
                GameObject placeholder = HostLoop.NewPrefab(Path.GetFileName(path));
                asset = systemTypeInstance == typeof(GameObject) ? (Object)placeholder : placeholder.AddComponent(systemTypeInstance);
            }
            else
            {
                asset = (Object)Cloner.NewInstance(systemTypeInstance);
            }
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return asset;
        }

        private static void Fill(object target, JsonElement json)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                FieldInfo f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (f == null)
                {
                    continue;
                }
                if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(target, p.Value.ValueKind == JsonValueKind.String ? Load(p.Value.GetString(), f.FieldType) : null);
                }
                else
                {
                    f.SetValue(target, p.Value.Deserialize(f.FieldType, options));
                }
            }
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.AllLive().FindAll(o => type.IsInstanceOfType(o)).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Reports done at once without unloading anything, unlike Unity, which unloads unused
            // assets asynchronously.
            return new AsyncOperation { isDone = true };
        }
    }
}
