/*
 * Static registry filled from PrefabConfig lists. Dialog faces are keyed by texture name, popup
 * prefabs are grouped by runtime type, and music configs are keyed by track kind. The single-list
 * Add copies the lists into these tables and then instantiates one hidden copy of each popup type
 * under the GUI popup parent. GetPreloadedPopup hands that copy out again after Reset, or
 * instantiates a fresh one when none is cached. The static constructor passes the music table to
 * Music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PrefabLibrary
{
    internal static DictionaryFixed<string, Texture2D> dialogFaces = new DictionaryFixed<string, Texture2D>();
    internal static DictionaryFixed<Type, List<IngamePopup>> popups = new DictionaryFixed<Type, List<IngamePopup>>();
    internal static DictionaryFixed<MusicTrackKind, MusicConfig> musics = new DictionaryFixed<MusicTrackKind, MusicConfig>();

    private static Dictionary<Type, IngamePopup> preloadedPopups = new Dictionary<Type, IngamePopup>();

    static PrefabLibrary()
    {
        // To avoid musics == null.
        Music.musics = musics;
    }

    private static void CheckComponent<T>(GameObject go) where T : MonoBehaviour
    {
    }

    private static void CheckNetworkView(GameObject go)
    {
    }

    public static Texture2D GetFace(string faceId)
    {
        if (!dialogFaces.ContainsKey(faceId))
        {
            Debug.LogError("Cannot find face " + faceId);
            return null;
        }

        return dialogFaces[faceId];
    }

    /// <summary>
    /// With prefabs of minimum widths 800, 1200 and 1024, the stored list is sorted in place to
    /// 1200, 1024, 800. The first one that ScreenSizeListener.Fits accepts is returned. If none
    /// fits, a warning is logged and the widest is returned. Pass warnings false to look up a type
    /// without logging an error.
    /// </summary>
    public static IngamePopup GetPopup(Type type, bool warnings = true)
    {
        List<IngamePopup> list;
        if (popups.TryGetValue(type, out list) && list.Count > 0)
        {
            if (list.Count == 1)
                return list[0];
            
            list.Sort((x, y) => y.minWideScreenWidth.CompareTo(x.minWideScreenWidth));

            var log = new System.Text.StringBuilder(120);
            foreach (var item in list)
            {
                if (ScreenSizeListener.Fits(item))
                    return item;
                log.Append(" " + item.name);
            }
            
            Debug.LogWarning("Multiple popups of type " + type + " found: " + log.ToString() + ", but noone is matching wideScreen..");

            return list[0];
        }

        if (warnings)
        {
            
            Debug.LogError("Cannot find popup from " + popups.Count + ": " + type);
        }
        
        return null;
    }

    /// <summary>
    /// AddRaw must fill popups before PreloadAllPopups instantiates them. Entries accumulate across
    /// calls because nothing is cleared first.
    /// </summary>
    public static void Add(List<PrefabConfig> list)
    {
        ClearIfNeeded();
        AddRaw(list);
        PreloadAllPopups();
    }

    private static void ClearIfNeeded()
    {
    }

    private static void AddRaw(List<PrefabConfig> list)
    {
        if (list != null)
        {
            foreach (var pc in list)
            {
                if (pc == null)
                {
                    Debug.LogError("Null prefab config!");
                    continue;
                }

                foreach (var music in pc.MusicTracks)
                    AddMusic(music);

                foreach (var face in pc.DialogFaces)
                {
                    if (face == null)
                        continue;
                    // A later texture with the same name replaces the earlier one under the key
                    // that GetFace looks up.
                    dialogFaces[face.name] = face;
                }

                if (pc.Popups.Count > 0)
                {
                    foreach (IngamePopup popup in pc.Popups)
                    {
                        if (popup == null)
                            continue;

                        // Grouped by concrete type, so GetPopup(typeof(X)) finds only prefabs
                        // whose component class is exactly X.
                        var t = popup.GetType();
                        if (!popups.ContainsKey(t))
                            popups[t] = new List<IngamePopup>();
                        popups[t].Add(popup);
                    }
                }
            }
        }
    }

    public static void AddMusic(MusicConfig musicConfig)
    {
        if (musicConfig != null)
            musics[musicConfig.TrackKind] = musicConfig;
        else
            Debug.LogError("Adding null music!");
    }

    /// <summary>
    /// Clear leaves music and preloaded instances in place, and Purge empties only the popup table.
    /// </summary>
    public static void Clear()
    {
        dialogFaces.Clear();
        popups.Clear(); 
    }

    public static void Purge()
    {
        Debug.Log("!!!!!!!!! PrefabLibrary.Purge");
        popups.Clear();
    }

    /// <summary>
    /// Unlike the single-list Add, this overload does not call PreloadAllPopups.
    /// </summary>
    public static void Add(PrefabConfigList plist, List<PrefabConfig> pc)
    {
        ClearIfNeeded();
        if (plist != null)
            AddRaw(plist.PrefabConfigs);
        AddRaw(pc);
    }

    /// <summary>
    /// Types whose cached instance still exists are skipped. Each other type gets an instance of
    /// the prefab chosen by GetPopup, deactivated so it stays hidden until requested.
    /// </summary>
    public static void PreloadAllPopups()
    {
        foreach (var type in popups.Keys)
        {
            if (IsPreloaded(type))
                continue;
            var popup = NGUITools.AddChild(GuiBase.GetPopupParent(), GetPopup(type).gameObject).GetComponent<IngamePopup>();
            NGUITools.SetActive(popup.gameObject, false);
            preloadedPopups[type] = popup;
        }
    }

    /// <summary>
    /// The cached instance is reset and reused, so every caller shares one object per type. The
    /// fallback instantiates a new object on each call and does not cache it.
    /// </summary>
    public static IngamePopup GetPreloadedPopup(Type type)
    {
        if (IsPreloaded(type))
        {
            var res = GetPreloaded(type);
            res.Reset();
            return res;
        }
        else
        {
            var popup = GetPopup(type);
            if (popup == null)
            {
                Debug.LogError("Popup not found:" + type);
                return null;
            }

            var res = NGUITools.AddChild(GuiBase.GetPopupParent(), popup.gameObject).GetComponent<IngamePopup>();
            return res;
        }
    }

    private static IngamePopup GetPreloaded(Type type)
    {
        return preloadedPopups[type];
    }

    /// <summary>
    /// The null test relies on UnityEngine.Object's == overload, which treats destroyed objects as
    /// null.
    /// </summary>
    private static bool IsPreloaded(Type type)
    {
        if (preloadedPopups.ContainsKey(type))
        {
            // deleted popup? remove
            if (preloadedPopups[type] == null)
            {
                preloadedPopups.Remove(type);
                return false;
            }
            else
                return true;
        }

        return false;
    }
}
