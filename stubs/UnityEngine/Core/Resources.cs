// Stand-in for Unity's UnityEngine.Resources, ResourceRequest and TextAsset: registered prefab builders, else files under Resources/.
using System;
using System.Collections.Generic;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> files = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Fewer extensions than Unity imports as TextAsset: .html, .htm, .yaml and .fnt files,
        /// among others, are not found here.
        /// </summary>
        private static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml" };

        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab = Engine.PrefabTemplate(path);
            if (prefab != null)
                return systemTypeInstance.IsInstanceOfType(prefab) ? prefab
                    : typeof(Component).IsAssignableFrom(systemTypeInstance) ? prefab.GetComponent(systemTypeInstance) : null;
            string key = path + "|" + systemTypeInstance.FullName;
            if (!files.TryGetValue(key, out Object asset) || !asset) files[key] = asset = LoadFile(path, systemTypeInstance);
            return asset;
        }

        /// <summary>
        /// The asset is loaded synchronously before the request is returned, where Unity loads it
        /// in the background over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load(path, typeof(T)));

        internal static void ClearCache() => files.Clear();

        // path.json becomes a ScriptableObject of the asked type (or of the type its "$type" member names), a text file a TextAsset.
        private static Object LoadFile(string path, Type type)
        {
            string basePath = Path.Combine(Folder, path);
            // In Unity a .json file under Resources loads only as a TextAsset; here it also stands
            // for a ScriptableObject asset.
            if (File.Exists(basePath + ".json") && type != typeof(TextAsset))
            {
                string json = File.ReadAllText(basePath + ".json");
                Type hinted = TypeHint(json);
                Type target = hinted != null && type.IsAssignableFrom(hinted) ? hinted
                    : typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
                if (target != null)
                {
                    ScriptableObject so = ScriptableObject.CreateRaw(target);
                    JsonUtility.FromJsonOverwrite(json, so);
                    so.name = Path.GetFileName(path);
                    ScriptableObject.SendCreated(so);
                    return so;
                }
            }
            if (File.Exists(basePath + ".png") && (type == typeof(Sprite) || type.IsAssignableFrom(typeof(Texture2D))))
            {
                // An imported image: a texture of the PNG's size (from its IHDR header), or a sprite over all of it.
                byte[] png = File.ReadAllBytes(basePath + ".png");
                int width = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20));
                Texture2D texture = new Texture2D(width, height) { name = Path.GetFileName(path) };
                return type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f)) : texture;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string extension in textExtensions)
                if (File.Exists(basePath + extension))
                    return new TextAsset(File.ReadAllBytes(basePath + extension)) { name = Path.GetFileName(path) };
            return null;
        }

        private static Type TypeHint(string json)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$type", out JsonElement name))
                    return FindType(name.GetString());
            }
            catch (JsonException) { }
            return null;
        }

        internal static Type FindType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name);
                if (t != null) return t;
            }
            return null;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) => this.asset = asset;
        public Object asset { get; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text ?? "");
        internal TextAsset(byte[] bytes) => data = bytes;

        public string text => Encoding.UTF8.GetString(data);

        public override string ToString() => text;
    }
}
