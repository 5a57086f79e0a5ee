// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle of assets loaded from a path. The
// engine's bundle files can't be read here, so a bundle is what stands at its path: the files of a
// folder there (each one a TextAsset, named by its path in the folder, lower case) and the assets
// that a run or a test registered for that path through the stand-in-only RegisterAsset. Loading
// is done at once; the asynchronous forms hand back requests that are already done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Dictionary<string, Object>> s_registered = new Dictionary<string, Dictionary<string, Object>>();
        private static readonly HashSet<string> s_loadedPaths = new HashSet<string>();

        private readonly string m_path;
        // Lower-case asset name to asset, for the registered assets.
        private readonly Dictionary<string, Object> m_assets;
        // Lower-case asset name to file, for the files of the folder.
        private readonly Dictionary<string, string> m_files = new Dictionary<string, string>();
        // The TextAssets made from the files so far, so a file loads as the same object each time.
        private readonly Dictionary<string, TextAsset> m_fileAssets = new Dictionary<string, TextAsset>();
        private bool m_unloaded;

        private AssetBundle(string a_path, Dictionary<string, Object> a_assets)
        {
            m_path = a_path;
            m_assets = a_assets;
            if (Directory.Exists(a_path))
            {
                foreach (string file in Directory.GetFiles(a_path, "*", SearchOption.AllDirectories))
                {
                    m_files[Path.GetRelativePath(a_path, file).Replace('\\', '/').ToLowerInvariant()] = file;
                }
            }
        }

        /// <summary>
        /// Stand-in only: makes the asset part of the bundle at the path, under the name (matched
        /// regardless of case). Bundles loaded later from that path hold it.
        /// </summary>
        public static void RegisterAsset(string bundlePath, string assetName, Object asset)
        {
            string path = Path.GetFullPath(bundlePath);
            Dictionary<string, Object> assets;
            if (!s_registered.TryGetValue(path, out assets))
            {
                assets = new Dictionary<string, Object>();
                s_registered.Add(path, assets);
            }
            assets[assetName.ToLowerInvariant()] = asset;
        }

        /// <summary>
        /// Forgets the loaded bundles and the registered assets (EngineLoop.Reset).
        /// </summary>
        internal static void Clear()
        {
            s_registered.Clear();
            s_loadedPaths.Clear();
        }

        /// <summary>
        /// The bundle at the path, or null when nothing stands there or it is loaded already (as
        /// in the engine, a bundle can't be loaded twice before it is unloaded).
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string fullPath = Path.GetFullPath(path);
            if (s_loadedPaths.Contains(fullPath))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }

            Dictionary<string, Object> registered;
            s_registered.TryGetValue(fullPath, out registered);
            if (registered == null && !Directory.Exists(fullPath))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }

            AssetBundle bundle = new AssetBundle(fullPath, registered != null ? new Dictionary<string, Object>(registered) : new Dictionary<string, Object>());
            bundle.name = Path.GetFileName(fullPath);
            s_loadedPaths.Add(fullPath);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        /// <summary>
        /// The names of all assets in the bundle, lower case.
        /// </summary>
        public string[] GetAllAssetNames()
        {
            return m_assets.Keys.Union(m_files.Keys).ToArray();
        }

        /// <summary>
        /// The asset of that name and type: the full name, or the file name without extension,
        /// regardless of case. A component type finds the component on a GameObject asset.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            if (m_unloaded || name == null)
            {
                return null;
            }
            string key = name.ToLowerInvariant();
            foreach (string assetName in GetAllAssetNames())
            {
                if (assetName == key || Path.GetFileNameWithoutExtension(assetName) == key)
                {
                    Object asset = AsType(Load(assetName), type);
                    if (asset != null)
                    {
                        return asset;
                    }
                }
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return new AssetBundleRequest(asset != null ? new Object[] { asset } : new Object[0]);
        }

        /// <summary>
        /// Every asset of the bundle of that type.
        /// </summary>
        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            List<Object> assets = new List<Object>();
            if (!m_unloaded)
            {
                foreach (string assetName in GetAllAssetNames())
                {
                    Object asset = AsType(Load(assetName), type);
                    if (asset != null)
                    {
                        assets.Add(asset);
                    }
                }
            }
            return new AssetBundleRequest(assets.ToArray());
        }

        /// <summary>
        /// Frees the bundle so its path can be loaded again. With unloadAllLoadedObjects, the
        /// assets made from its files are destroyed; registered assets belong to who registered
        /// them and stay.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_unloaded)
            {
                return;
            }
            m_unloaded = true;
            s_loadedPaths.Remove(m_path);
            if (unloadAllLoadedObjects)
            {
                foreach (TextAsset asset in m_fileAssets.Values)
                {
                    DestroyImmediate(asset);
                }
                m_fileAssets.Clear();
            }
        }

        private Object Load(string a_assetName)
        {
            Object asset;
            if (m_assets.TryGetValue(a_assetName, out asset))
            {
                return asset;
            }
            TextAsset fileAsset;
            if (!m_fileAssets.TryGetValue(a_assetName, out fileAsset))
            {
                fileAsset = new TextAsset(File.ReadAllBytes(m_files[a_assetName]));
                fileAsset.name = Path.GetFileNameWithoutExtension(a_assetName);
                m_fileAssets.Add(a_assetName, fileAsset);
            }
            return fileAsset;
        }

        private static Object AsType(Object a_asset, Type a_type)
        {
            if (a_asset == null)
            {
                return null;
            }
            if (a_type.IsInstanceOfType(a_asset))
            {
                return a_asset;
            }
            GameObject gameObject = a_asset as GameObject;
            if (gameObject != null && typeof(Component).IsAssignableFrom(a_type))
            {
                return gameObject.GetComponent(a_type);
            }
            return null;
        }
    }
}
