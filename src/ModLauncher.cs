using UnityEngine;
using System.Collections;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class ModLauncher : MonoBehaviour
{
    // Use this for initialization
    IEnumerator Start ()
    {
        GameObject assetMangaerGO = new GameObject("AssetBundleManager");
        GameObject.DontDestroyOnLoad(assetMangaerGO);
        AssetBundleManager manager = assetMangaerGO.AddComponent<AssetBundleManager>();
        
        while (!manager.IsInitialized())
        {
            yield return null;
        }

        AssetBundleLoadLevelOperation op = AssetBundleManager.Instance.LoadLevelAsync("scene/start_scene", "Assets/Scenes/Start/start_scene.unity", true) as AssetBundleLoadLevelOperation;
        op.AllowSceneActivation = true;

        while (op.MoveNext())
        {
            yield return op.Current;
        }

        AssetBundleManager.Instance.LoadAsset<UIAtlas>("shared_uiatlas", "Assets/Sprite Atlases/UIAtlas.prefab");

        AssetBundleLoadLevelOperation op_ui = AssetBundleManager.Instance.LoadLevelAsync("scene/ui", "Assets/Scenes/UI.unity", true) as AssetBundleLoadLevelOperation;
        op_ui.AllowSceneActivation = true;

        while (op_ui.MoveNext())
        {
            yield return op_ui.Current;
        }
    }
}
