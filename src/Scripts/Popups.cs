/*
 * Runs the game's popups and a few screen helpers. Each popup type has one preloaded instance from
 * PrefabLibrary. Open fills its text, shows it and logs it, and the static ShowPopup methods then
 * attach callbacks that Ok or Cancel run after closing. The campaign screen lists each campaign's
 * unlock state and stars, and selecting an unlocked one leads to the level popup, whose Play loads
 * the level.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// A popup from PrefabLibrary; it says what it shows through Debug.Log and offers its buttons as methods.
/// </summary>
public class IngamePopup : MonoBehaviour
{
    public int minWideScreenWidth;
    public string shown;

    public virtual void Reset()
    {
        shown = string.Empty;
        gameObject.SetActive(false);
    }

    protected static T Open<T>(string text) where T : IngamePopup
    {
        // The instance is shared, so opening the same type again overwrites the text and callbacks
        // of the one already shown.
        var popup = (T)PrefabLibrary.GetPreloadedPopup(typeof(T));
        popup.shown = text;
        popup.gameObject.SetActive(true);
        Debug.Log("Popup " + popup.name + ": " + text);
        return popup;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}

public class ConfirmPopup : IngamePopup
{
    private Action onOk;
    private Action onCancel;

    public static void ShowPopup(string text, string okText, Action onOk, Action onCancel)
    {
        // The button label is appended in brackets; an empty or null okText uses
        // Localization.Get("Ok").
        var popup = Open<ConfirmPopup>(text + " [" + (string.IsNullOrEmpty(okText) ? Localization.Get("Ok") : okText) + "]");
        popup.onOk = onOk;
        popup.onCancel = onCancel;
    }

    public void Ok()
    {
        // Closing first lets the callback open another popup, even this same one, without it being
        // hidden afterwards.
        Close();
        if (onOk != null)
            onOk();
    }

    public void Cancel()
    {
        Close();
        if (onCancel != null)
            onCancel();
    }
}

public class CompletedGamePopup : IngamePopup
{
    private Action onClose;

    public static void ShowPopup(Action onClose)
    {
        Open<CompletedGamePopup>(Localization.Get("GameCompleted")).onClose = onClose;
    }

    public void Ok()
    {
        Close();
        if (onClose != null)
            onClose();
    }
}

public class CampaignSelectionScreen : IngamePopup
{
    public static void ShowPopup(bool friendsScore)
    {
        var text = new StringBuilder();
        foreach (var campaign in CampaignSetup.Campaigns.Keys)
        {
            // The last figure is the most stars possible, three per level, so a 10-level campaign
            // shows stars x/30.
            text.AppendFormat("\n  {0}: {1}, stars {2}/{3}", campaign, ProgressLogic.GetCampaignUnlockState(campaign),
                ProgressLogic.GetStarsInCampaign(campaign), CampaignSetup.Campaigns[campaign].Levels.Count * 3);
        }
        if (friendsScore)
            text.Append("\n  friends: " + Friends.GetFriendsCount());
        Open<CampaignSelectionScreen>(text.ToString());
    }

    public void Select(Campaign campaign)
    {
        if (!ProgressLogic.IsCampaignUnlocked(campaign))
        {
            Debug.Log(campaign + " is " + ProgressLogic.GetCampaignUnlockState(campaign));
            return;
        }
        Close();
        // Clamps the level to the range 1 to the level count. A max unlocked level of 0 opens
        // level 1, and 12 in a 10-level campaign opens level 10.
        var index = Math.Min(Math.Max(1, ProgressLogic.GetMaxUnlockedLevel(campaign)), CampaignSetup.Campaigns[campaign].Levels.Count);
        GuiBase.ShowReplayThisLevelPopup(new CampaignLevelIndex(campaign, index));
    }
}

/// <summary>
/// The level's popup before playing it: its stars and best score, and Play.
/// </summary>
public class ReplayLevelPopup : IngamePopup
{
    private LevelConfig level;

    public static void ShowPopup(CampaignLevelIndex index)
    {
        var level = index.GetLevelConfig();
        Open<ReplayLevelPopup>(string.Format("{0}, stars {1}, best {2}", level.FullName, ProgressLogic.GetStars(level),
            ProgressLogic.GetLevelScores(level.Campaign, level.Index))).level = level;
    }

    public void Play()
    {
        Close();
        ScenesLogic.LoadLevel(level);
    }
}

public static class GuiBase
{
    private static GameObject popupParent;

    public static GameObject GetPopupParent()
    {
        if (popupParent == null)
        {
            popupParent = new GameObject("Popups");
            // Created on first use and kept across scene loads; if the object is destroyed, the
            // null check makes a new one.
            UnityEngine.Object.DontDestroyOnLoad(popupParent);
        }
        return popupParent;
    }

    public static void ShowReplayThisLevelPopup(CampaignLevelIndex index)
    {
        ReplayLevelPopup.ShowPopup(index);
    }

    public static void UpdateResourceListeners(ResourceType resourceType, string reason)
    {
        Debug.Log("Resource changed: " + resourceType + " (" + reason + ")");
    }
}

public static class PreloadScreen
{
    public static void Load(int scene, Texture2D background, Action<float> setProgress, MonoBehaviour owner)
    {
        ScenesLogic.LoadScene(scene, setProgress, owner);
    }

    public static void Load(string scene, Texture2D background, Action<float> setProgress, MonoBehaviour owner)
    {
        ScenesLogic.LoadScene(scene, setProgress, owner);
    }
}

public static class MainMenuUi
{
    public static void SetProgress(float progress)
    {
        // Truncates to a whole percent: 0.999 logs 99% and 0.5 logs 50%.
        Debug.Log("Loading " + (int)(progress * 100) + "%");
    }
}

public static class ScreenSizeListener
{
    public static bool Fits(IngamePopup popup)
    {
        // A popup fits when the screen is at least its minWideScreenWidth wide, so the default of
        // 0 fits any screen.
        return Screen.width >= popup.minWideScreenWidth;
    }
}

public enum MusicTrackKind
{
    Menu,
    Map,
    Game
}

[Serializable]
public class MusicConfig
{
    public MusicTrackKind TrackKind;
}

public static class Music
{
    public static DictionaryFixed<MusicTrackKind, MusicConfig> musics;
}
