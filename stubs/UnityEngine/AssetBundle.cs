// Stand-in for Unity's AssetBundle and AssetBundleCreateRequest. A bundle file here is a JSON object from asset name to the asset's JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string> assets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private AssetBundle() { }

        // The file is read at once, so the request is already done; a missing or malformed file gives a null bundle.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty asset in document.RootElement.EnumerateObject())
                        bundle.assets[asset.Name] = asset.Value.GetRawText();
                }
                return bundle;
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is InvalidOperationException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
        }

        // A ScriptableObject of type T filled from the asset's JSON by JsonUtility; null when the bundle has no such asset.
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out string json) || !typeof(ScriptableObject).IsAssignableFrom(typeof(T))) return null;
            var asset = (T)(Object)ScriptableObject.CreateInstance(typeof(T));
            JsonUtility.FromJsonOverwrite(json, asset);
            asset.name = name;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }
    }
}
