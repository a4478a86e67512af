/*
 * Shows the chosen level's file name in the overlay line while the mod is enabled, and loads that
 * file's bundle scene additively, starting the teleport setup one frame later.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class LevelLoader
{
    public static void UpdateGUI()
    {
        Lines[1] = LevelLoaderSetup.Enabled ? "Level: " + Path.GetFileName(SelectedLevel) : "";
    }

    IEnumerator LoadLevel()
    {
        IsLoading = true;
        FromSave = !string.IsNullOrEmpty(targetScene);

        // The previous bundle is released first so the same file can be loaded again.
        if (sceneBundle != null)
        {
            sceneBundle.Unload(false);
        }
        sceneBundle = AssetBundle.LoadFromFile(SelectedLevel);
        SceneManager.LoadScene(sceneBundle.GetAllScenePaths()[0], LoadSceneMode.Additive);

        yield return null;

        LevelLoaded = true;
        IsLoading = false;
        StartCoroutine(TeleportSetup());
    }
}
