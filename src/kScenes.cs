/*
 * Wraps Unity's SceneManager so scenes can be reloaded, loaded by build index or by name, and
 * queried for the active scene, with load failures logged rather than thrown.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// @class kScenes
/// \brief Manages the client's scenes and levels.

[AddComponentMenu("Teltatix Assets NG/Service/System/Scenes"), System.Serializable]
public class kScenes : kAsset
{
    public virtual void ResetScene()
    {
        // Reloading goes through the active scene's build index, which replaces the scenes
        // currently loaded.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public virtual void LoadScene(int index)
    {
        try
        {
            SceneManager.LoadScene(index);
        }
        catch (Exception)
        {
            RenderSharp.Debug.Log(kLogMessages.ERR_SCENE_CANNOT_LOAD, this);
        }
    }

    public virtual void LoadScene(string name)
    {
        try
        {
            SceneManager.LoadScene(name);
        }
        catch (Exception)
        {
            RenderSharp.Debug.Log(kLogMessages.ERR_SCENE_CANNOT_LOAD, this);
        }
    }

    public virtual int GetCurrentSceneIndex()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    public virtual string GetCurrentSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }
}
