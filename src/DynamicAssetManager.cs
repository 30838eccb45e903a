using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Extensions.System;
using UnityEngine;

/// <summary>
/// Loads assets from cached asset bundles or from Resources. Results come back through events keyed
/// by the id that each Load call returns.
/// </summary>
public class DynamicAssetManager : MonoBehaviour
{
    /// <summary>
    /// The counter is static, so ids stay unique across all instances during the process. The id is
    /// returned before the coroutine runs, so callers can record it before any event fires.
    /// </summary>
    private static int currentAssetId = 0;

    /// <summary>
    /// The URIs of the bundles loaded now. A loaded bundle cannot be loaded again, so a request for
    /// one of them waits until the request holding it unloads it.
    /// </summary>
    private HashSet<string> loadedBundleUris = new HashSet<string>();

    public event Action<int, string> OnAssetLoadError = (a, b) => { };
    public event Action<int, UnityEngine.Object> OnAssetLoadSuccess = (a, b) => { };

    private string CacheFolder {
        get {
            return Path.Combine(Application.persistentDataPath, "cache");
        }
    }

    /// <summary>
    /// Loads an asset from the location specified in the resource
    /// </summary>
    /// <typeparam name="T">The type of the asset. Better to be a Unity Object. Ex: GameObject, WWW, Texture, Scriptable object, etc.</typeparam>
    /// <param name="resource">The resource. (Ex: Bundle URI and filename for AssetBundles, just the filename for Resources.)</param>
    public int LoadAssetAsync<T>(ResourcePath resource) where T : UnityEngine.Object
    {
        int requestId = currentAssetId++;

        switch (resource.location) {
            case ResourceLocation.AssetBundle:
                StartCoroutine(StartLoadingAssetFromBundleURLAsync<T>(resource.bundleUri, resource.assetName, requestId));
                return requestId;
            case ResourceLocation.Resources:
                StartCoroutine(StartLoadingResourceAsync<T>(resource.assetName, requestId));
                return requestId;
            default:
                throw new InvalidOperationException("Resource location is invalid.");
        }
    }

    /// <summary>
    /// Loads an asset from a bundle in the given URI.
    /// </summary>
    /// <typeparam name="T">The type of the asset. Better to be a Unity Object. Ex: GameObject, WWW, Texture, Scriptable object, etc.</typeparam>
    /// <param name="uri">The bundle URI</param>
    /// <param name="assetName">The asset name.</param>
    public int LoadAssetFromBundleAsync<T>(string uri, string assetName) where T : UnityEngine.Object
    {
        int requestId = currentAssetId++;

        StartCoroutine(StartLoadingAssetFromBundleURLAsync<T>(uri, assetName, requestId));
        return requestId;
    }

    /// <summary>
    /// Loads an asset from the resources.
    /// </summary>
    /// <typeparam name="T">The type of the asset. Better to be a Unity Object. Ex: GameObject, WWW, Texture, Scriptable object, etc.</typeparam>
    /// <param name="assetName">The asset name.</param>
    public int LoadAssetFromResourcesAsync<T>(string assetName) where T : UnityEngine.Object
    {
        int requestId = currentAssetId++;

        StartCoroutine(StartLoadingResourceAsync<T>(assetName, requestId));
        return requestId;
    }

    /// <summary>
    /// The cache file name is the SHA-256 string of the bundle URI, so each distinct URI maps to
    /// one file in the cache folder.
    /// </summary>
    private bool IsBundleCached(string bundleUri)
    {
        if (Directory.Exists(CacheFolder)) {
            return File.Exists(Path.Combine(CacheFolder, bundleUri.SHA256AsString()));
        } else {
            return false;
        }
    }

    private IEnumerator StartLoadingAssetFromBundleURLAsync<T>(string bundleUri, string assetName, int id) where T : UnityEngine.Object
    {

        // A cached file is never checked again or refreshed, so a changed bundle at the same URI
        // is not downloaded.
        if (!IsBundleCached(bundleUri)) {
            if (!Directory.Exists(CacheFolder)) {
                Directory.CreateDirectory(CacheFolder);
            }

            string bundleFilePath = Path.Combine(CacheFolder, bundleUri.SHA256AsString());

            WWW www = new WWW(bundleUri);
            while (!www.isDone)
                yield return null;

            if (string.IsNullOrEmpty(www.error)) {
                // The bytes are written to disk first and then loaded from the file. Download and
                // cache-hit paths therefore share one loading step.
                File.WriteAllBytes(bundleFilePath, www.bytes);
                www.Dispose();
            } else {
                string requestFailMessage = string.Format("[DynamicAssetManager] The asset '{1}' from bundle at uri '{0}' was not loaded. Error message: {2}", bundleUri, assetName, www.error);
                www.Dispose();
                OnAssetLoadError(id, requestFailMessage);
                Debug.LogWarning(requestFailMessage);
                yield break;
            }
        }

        while (loadedBundleUris.Contains(bundleUri))
            yield return null;
        loadedBundleUris.Add(bundleUri);

        AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(CacheFolder, bundleUri.SHA256AsString()));
        yield return bundleLoadRequest;

        AssetBundle assetBundle = bundleLoadRequest.assetBundle;
        if (assetBundle != null) {
            T asset = assetBundle.LoadAsset<T>(assetName);
            if (asset != null) {
                OnAssetLoadSuccess(id, asset);
                Debug.LogFormat("[DynamicAssetManager] The asset '{1}' from bundle at uri '{0}' was loaded successfully.", bundleUri, assetName);
            } else {
                string requestFailMessage = string.Format("[DynamicAssetManager] The asset '{1}' from bundle at uri '{0}' was not loaded. Error message: {2}", bundleUri, assetName, "The asset was not found inside the bundle.");
                OnAssetLoadError(id, requestFailMessage);
                Debug.LogWarning(requestFailMessage);
            }

            // Passing false unloads only the bundle data, so the asset just handed to listeners
            // stays valid.
            assetBundle.Unload(false);
        } else {
            string requestFailMessage = string.Format("[DynamicAssetManager] The asset '{1}' from bundle at uri '{0}' was not loaded. Error message: {2}", bundleUri, assetName, "The asset bundle cannot be readed.");
            OnAssetLoadError(id, requestFailMessage);
            Debug.LogWarning(requestFailMessage);
        }
        loadedBundleUris.Remove(bundleUri);
    }

    private IEnumerator StartLoadingResourceAsync<T>(string assetName, int id) where T : UnityEngine.Object
    {
        // Loads with a type filter, so an object of another type with this name is not taken.
        ResourceRequest request = Resources.LoadAsync<T>(assetName);
        yield return request;

        T asset = (T) request.asset;
        if (asset != null) {
            OnAssetLoadSuccess(id, asset);
        } else {
            OnAssetLoadError(id, string.Format("[DynamicAssetManager] The asset '{0}' was not loaded from Resources", assetName));
        }
    }
}
