using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays a cutscene prefab in the CutScene scene. The runner object is made on demand and kept
/// across that load; it removes itself once the cutscene has played.
/// </summary>
public class CutScenesManager : MonoBehaviour
{
    public enum ECutScenesType
    {
        Opening,
    }

    private const string KEY_CUT_SCENES_PLAYED = "CutScenesPlayed_";

    private PlayableDirector m_Anime;
    private Action m_OnFinish;
    private bool b_IsLoaded;

    public static bool GetCutScenesPlayed(ECutScenesType type)
    {
        return PlayerPrefs.GetInt(KEY_CUT_SCENES_PLAYED + type, 0) == 1;
    }

    public static void SetCutScenesPlayed(ECutScenesType type)
    {
        PlayerPrefs.SetInt(KEY_CUT_SCENES_PLAYED + type, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Loads CutScene, plays the prefab for its duration, then calls onFinish, which loads the
    /// next scene. With no cutscene onFinish is called at once.
    /// </summary>
    public static void PlayCutScenes(PlayableDirector anime, Action onFinish)
    {
        if (anime == null)
        {
            if (onFinish != null)
                onFinish();
            return;
        }
        CutScenesManager runner = new GameObject("CutScenesManager").AddComponent<CutScenesManager>();
        DontDestroyOnLoad(runner.gameObject);
        runner.m_Anime = anime;
        runner.m_OnFinish = onFinish;
        SceneManager.sceneLoaded += runner.OnSceneLoaded;
        runner.StartCoroutine(runner.Play());
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        b_IsLoaded = true;
    }

    private IEnumerator Play()
    {
        SceneManager.LoadScene("CutScene");
        yield return new WaitUntil(() => b_IsLoaded);
        // The copy belongs to the CutScene scene, so the next load removes it.
        PlayableDirector director = Instantiate(m_Anime);
        director.Play();
        yield return new WaitForSeconds((float)director.duration);
        Destroy(gameObject);
        if (m_OnFinish != null)
            m_OnFinish();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
