/*
 * Switches scenes and game modes by setting the globals in The (nextLevel, gameKind, progress) and
 * then handing the load to PreloadScreen or to its own coroutine. Editor and random server levels
 * swap in a default save for The.progress, while SetCampaignGameType clears it and reinitialises
 * online saves. QuitGame, Replay and NextLevel branch on The.gameKind, and campaign play goes
 * through replay popups. LoadScene refuses to start while the static loading flag is set.
 */
using System.Collections;
using UnityEngine;
using System;

public static class ScenesLogic
{
    public static void LoadLevel(LevelConfig levelToLoad)
    {
        // The target is stored in The.nextLevel before loading, because LoadGame reads the scene
        // from it.
        The.nextLevel = levelToLoad;
        LoadGame();
    }

    public static void LoadEditorLevel(LevelConfig levelToLoad)
    {
        The.nextLevel = levelToLoad;
        The.gameKind = GameKind.Editor;
        // A default save replaces campaign progress, so results in editor play are recorded there.
        The.progress = Progress.CreateDefaultSave();
        LoadGame();
    }

    public static void LoadRandomServerLevel(LevelConfig levelToLoad)
    {
        The.nextLevel = levelToLoad;
        The.gameKind = GameKind.RandomServerLevel;
        The.progress = Progress.CreateDefaultSave();
        LoadGame();
    }

    public static void SetCampaignGameType()
    {
        The.gameKind = GameKind.Campaign;
        // Progress is cleared so online saves can be loaded again before the menu opens.
        The.progress = null;
        OnlineSaves.Reinit();
        LoadMenu();
    }

    public static void LoadMenu()
    {
        PreloadScreen.Load(1, null, MainMenuUi.SetProgress, Integration.instance);
    }

    private static void LoadGame()
    {
        PreloadScreen.Load(The.nextLevel.GetScene(), null, MainMenuUi.SetProgress, Integration.instance);
    }

    public static void LoadEditor()
    {
        LoadScene(4, MainMenuUi.SetProgress, Integration.instance);
    }

    public static void LoadMap()
    {
        PreloadScreen.Load(3, null, MainMenuUi.SetProgress, Integration.instance);
    }

    /// <summary>
    /// Reports 0 progress at once; if a load is already running, it only logs an error and starts
    /// nothing.
    /// </summary>
    public static void LoadScene(int scene, Action<float> setProgress, MonoBehaviour behaviour)
    {
        setProgress.Invoke(0);
        if (!loading)
        {
            behaviour.StartCoroutine(LoadSceneCoroutine(scene, setProgress));
        }
        else
        {
            Debug.LogError("Already loading level " + scene);
        }
    }

    public static void LoadScene(string sceneString, Action<float> setProgress, MonoBehaviour behaviour)
    {
        setProgress.Invoke(0);
        if (!loading)
        {
            behaviour.StartCoroutine(LoadSceneCoroutine(sceneString, setProgress));
        }
        else
        {
            Debug.LogError("Already loading level " + sceneString);
        }
    }

    /// <summary>
    /// Scene activation is held back, so Unity's reported progress stops at 0.9 and the loop
    /// reports values below that; the flag is cleared and activation allowed only then, and the
    /// coroutine waits for the scene to finish switching.
    /// </summary>
    private static IEnumerator LoadSceneCoroutine(int scene, Action<float> setProgress)
    {
        loading = true;
        var streaming = false;
        var async = Application.LoadLevelAsync(scene);

        if (async == null) yield break;
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
        {
            var normalizedProgress = async.progress;
            if (streaming)
            {
                normalizedProgress = Mathf.Lerp(0.75f, 1, normalizedProgress);
            }
            setProgress(normalizedProgress);
            yield return null;
        }
        loading = false;
        async.allowSceneActivation = true;
        yield return async;

    }

    /// <summary>
    /// Same sequence as the index overload, for a scene given by name, after logging whether that
    /// scene can be loaded yet.
    /// </summary>
    private static IEnumerator LoadSceneCoroutine(string scene, Action<float> setProgress)
    {
        loading = true;
        var streaming = false;
        Debug.Log("Application.CanStreamedLevelBeLoaded(scene) = " + Application.CanStreamedLevelBeLoaded(scene));
        var async = Application.LoadLevelAsync(scene);

        if (async == null) yield break;
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
        {
            var normalizedProgress = async.progress;
            if (streaming)
            {
                normalizedProgress = Mathf.Lerp(0.75f, 1, normalizedProgress);
            }
            setProgress(normalizedProgress);
            yield return null;
        }
        loading = false;
        async.allowSceneActivation = true;
        yield return async;
    }

    /// <summary>
    /// Shared by both LoadScene overloads to keep two loads from overlapping.
    /// </summary>
    static bool loading;

    public static void QuitGame()
    {
        switch (The.gameKind)
        {
            case GameKind.Editor:
                LoadEditor();
                break;
            case GameKind.RandomServerLevel:
                SetCampaignGameType();
                break;
            default:
                // When build index 1 (the one LoadMenu loads) is already active, quitting does
                // nothing.
                if (Application.loadedLevel == 1) break;
                LoadMap();
                break;
        }
    }

    public static void LoadMapOrGame()
    {
        // The map is skipped only on a first play with no completed levels and only when an
        // unlocked, uncompleted level exists; otherwise the campaign selection popup opens.
        var level = ProgressLogic.GetNextUnlockedLevel();
        if (ProgressLogic.CanSkipMap() && level != null)
        {
            LoadLevel(level);
        }
        else
        {
            CampaignSelectionScreen.ShowPopup(friendsScore:false);
        }
    }

    public static void Replay()
    {
        switch (The.gameKind)
        {
            case GameKind.Editor:
            case GameKind.RandomServerLevel:
                // Editor and server levels reload The.nextLevel directly; campaign play offers a
                // popup for The.level instead.
                LoadLevel(The.nextLevel);
                break;
            default:
                GuiBase.ShowReplayThisLevelPopup(CampaignLevelIndex.ConvertLevelConfig(The.level));
                ZenmerexHelper.CheckRate();
                ZenmerexHelper.CheckNoAds();
                break;
        }
    }

    public static void NextLevel()
    {
        switch (The.gameKind)
        {
            case GameKind.Editor:
                LoadEditor();
                break;
            case GameKind.RandomServerLevel:
                ServerLevels.PlayRandomLevel(ServerLevels.currentLevelIsChecked);
                break;
            default:
                // Campaign play offers the level after The.level; editor play returns to the
                // editor and server play fetches another level from the same pool.
                GuiBase.ShowReplayThisLevelPopup(CampaignLevelIndex.GetNextLevelConfig(The.level));
                ZenmerexHelper.CheckRate();
                ZenmerexHelper.CheckNoAds();
                break;
        }
    }

    public static void LoadUnCheckedLevelButton()
    {
        // Unchecked levels are played only after the warning is confirmed; the decline action is
        // null.
        ConfirmPopup.ShowPopup(Localization.Get("CheckLevelWarning"), Localization.Get("CheckLevelWarningButton"), () => ServerLevels.PlayRandomLevel(false), null);
    }

    public static void LoadCheckedLevelButton()
    {
        ServerLevels.PlayRandomLevel(true);
    }

    public static void LoadEditorButton()
    {
        LoadEditor();
    }

    public static void LoadNextUnlockedLevel()
    {
        if (ProgressLogic.IsGameCompleted())
        {
            CompletedGamePopup.ShowPopup(null);
        }
        else
        {
            // Offers the highest unlocked campaign and level, with the level index at least 1.
            CampaignLevelIndex maxUnlockedLevelAndCampaign = ProgressLogic.GetMaxUnlockedLevelAndCampaign();
            GuiBase.ShowReplayThisLevelPopup(maxUnlockedLevelAndCampaign);
        }
    }

    public static bool CanLoadEditor()
    {
        return Application.CanStreamedLevelBeLoaded(4);
    }
}
