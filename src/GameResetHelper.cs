using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using NodeCanvas.Framework;

public class GameResetHelper : MonoBehaviour
{
    public void Reset()
    {
        StartCoroutine(DoReset());
    }

    IEnumerator DoReset()
    {
        // Skip a frame so that the "empty" scene load started by ClearScene has completed before
        // the scenes are listed.
        yield return null;

        Debug.Log("Game.ClearScene");

        int count = SceneManager.sceneCount;

        for (int i = 0; i < count; i++)
        {
            UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneAt(i);
            Debug.Log("  SCENE : " + scene.name);

            GameObject[] objs = scene.GetRootGameObjects();

            foreach (GameObject obj in objs)
            {
                Debug.Log("    OBJ : " + obj.name, obj);
            }
        }

        yield return Resources.UnloadUnusedAssets();

        // We start a second pass and we load an empty scene to properly unload the whole game
        SceneManager.LoadScene("empty2");

        yield return new WaitForSeconds(1);

        // 2) we load the base scene
        SceneManager.LoadScene("loader");

        AudioListener.volume = 0;
        AudioListener.volume = 1;

        // This object survives scene loads through DontDestroyOnLoad, so it has to remove itself.
        Destroy(gameObject);
    }
}
