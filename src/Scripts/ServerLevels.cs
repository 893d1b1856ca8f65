using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ServerLevels
{
    public static bool sending = false;
    /// <summary>
    /// Body of the latest finished request; each later ServerAction replaces it.
    /// </summary>
    static string lastResult = null;
    /// <summary>
    /// Records which pool the loaded level came from, so later fetches from the menu and after a
    /// ban use the same pool.
    /// </summary>
    public static bool currentLevelIsChecked = false;

    public static void Publish(LevelConfig level)
    {
        Integration.StartCoroutine(PublishCoroutine(level));
    }
    static IEnumerator ServerAction(string action, DictionaryFixed<string, string> getParams, DictionaryFixed<string, string> postParams = null)
    {
        string serverPath = "http://levels.example/editor/";
        string account = string.Format("{0}@{1}", Auth.GetClientUid(), PartnerSetup.partner);
        var ss = new StringBuilder();
        ss.AppendFormat("{0}?action={1}&account={2}&game={3}", serverPath, WWW.EscapeURL(action), WWW.EscapeURL(account), The.config.gameGroup);
        // Extra GET pairs are appended as given, after the escaped action and account.
        foreach (var param in getParams)
        {
            ss.AppendFormat("&{0}={1}", param.Key, param.Value);
        }
        var request = ss.ToString();
        WWW www;
        if (postParams != null)
        {
            var postData = new WWWForm();
            foreach (var postParam in postParams)
            {
                postData.AddField(postParam.Key, postParam.Value);
            }
            www = new WWW(request, postData);
        }
        else
        {
            www = new WWW(request);
        }
        sending = true;
        yield return www;
        sending = false;
        // If reading the response throws, the exception text becomes error and the coroutine ends.
        try
        {
            lastResult = www.text;
            Debug.Log(lastResult);
            Debug.Log(www.error);
        }
        catch (Exception e)
        {
            error = e.ToString();
            yield break;
        }

        string status = string.Empty;
        www.responseHeaders.TryGetValue("STATUS", out status);
        // error is rewritten after every request as the WWW error and the body on separate lines,
        // even when the request succeeded.
        error = string.Format("{0}\n{1}", www.error, www.text);
        Debug.Log(error);
    }

    public static string error = string.Empty;

    static IEnumerator PublishCoroutine(LevelConfig level)
    {
        var action = "publish";
        var getParameters = new DictionaryFixed<string, string>
                {
                };
        // The serialized level goes in the POST body under "level"; no extra GET pairs are sent.
        var postParameters = new DictionaryFixed<string, string>
                {
                    {"level", level.Serialize()}
                };
        yield return Integration.StartCoroutine(ServerAction(action, getParameters, postParameters));
    }

    /// <summary>
    /// True when running inside the Unity editor; it switches the mark actions to their mark
    /// variants instead of the rate variants.
    /// </summary>
    internal static bool admin = Application.isEditor;
    public static void PlayRandomLevel(bool checkedLevel)
    {
        Integration.StartCoroutine(PlayRandomLevelCoroutine(checkedLevel));
    }

    static IEnumerator PlayRandomLevelCoroutine(bool checkedLevel)
    {
        // Waits for the whole request so lastResult holds this response before it is parsed.
        yield return Integration.StartCoroutine(ServerAction(checkedLevel ? "getRandomChecked" : "getRandomUnchecked", new DictionaryFixed<string, string>()));
        GameObject levelLoader = new GameObject();
        try
        {
            LevelConfig level = null;
            // The config lives as a component on a new GameObject, which Deserialize fills from
            // the response.
            LevelConfig config = levelLoader.AddComponent<LevelConfig>();
            try
            {
                level = LevelConfig.Deserialize(lastResult, config);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            // A level counts as loaded only when parsing gave a non-null result with a non-empty
            // id.
            if (level != null && !string.IsNullOrEmpty(level.id))
            {
                currentLevelIsChecked = checkedLevel;
                // The holder object must survive the scene change because the loaded scene uses
                // this config.
                UnityEngine.Object.DontDestroyOnLoad(levelLoader);
                ScenesLogic.LoadRandomServerLevel(config);
            }
            else
            {
                Debug.LogError("Error downloading level " + lastResult);
                // Both popup buttons leave through QuitGame.
                ConfirmPopup.ShowPopup(Localization.Get("NoRandomLevels"), string.Empty, ScenesLogic.QuitGame, ScenesLogic.QuitGame);
            }
        }
        catch (Exception e)
        {
            // On an unexpected exception the holder object is destroyed, since no scene will use
            // it.
            UnityEngine.Object.Destroy(levelLoader);
            Debug.LogError(e);
        }
    }

    public static void MarkLevelAsChecked()
    {
        // Uses the id of the level now in play, The.level.
        var action = admin ? "markAsChecked" : "rateAsChecked";
        var getParameters = new DictionaryFixed<string, string>
                {
                    {"uid", The.level.id },
                };
        Integration.StartCoroutine(ServerAction(action, getParameters));
    }
    public static void MarkLevelAsBanned()
    {
        var action = admin ? "markAsBanned" : "rateAsBanned";
        var getParameters = new DictionaryFixed<string, string>
                {
                    {"uid", The.level.id },
                };
        Integration.StartCoroutine(ServerAction(action, getParameters));
        // The next level fetch starts right away without waiting for the ban request.
        PlayRandomLevel(currentLevelIsChecked);
    }

    public static void RateLevel(int rating)
    {
        var action = "rate";
        var getParameters = new DictionaryFixed<string, string>
                {
                    {"uid", The.level.id },
                    {"rating", rating.ToString()},
                };
        Integration.StartCoroutine(ServerAction(action, getParameters));
    }

    /// <summary>
    /// Immediate-mode GUILayout drawing, so it has to be called during OnGUI. Editor play shows a
    /// back button, server levels show author, description, mark, next and rating buttons while no
    /// request is pending, and other kinds draw nothing.
    /// </summary>
    public static void InGameMenu()
    {
        switch (The.gameKind)
        {
            case GameKind.Editor:
                if (GUILayout.Button(Localization.Get("BackToEditor")))
                {
                    ScenesLogic.LoadEditor();
                }
                break;
            case GameKind.RandomServerLevel:
                if (!sending)
                {
                    GUILayout.BeginVertical();
                    GUILayout.Space(120);
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(The.level.author);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(The.level.description);
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    if (GUILayout.Button(Localization.Get("MarkAsChecked")))
                    {
                        MarkLevelAsChecked();
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    if (GUILayout.Button(Localization.Get("MarkAsBanned")))
                    {
                        MarkLevelAsBanned();
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    if (GUILayout.Button(Localization.Get("LoadNextChechedLevel")))
                    {
                        PlayRandomLevel(currentLevelIsChecked);
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.Label(Localization.Get("RateLevel"));
                    // Draws one rating button for each value from 1 to 5.
                    for (int i = 1; i <= 5; i++)
                    {
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(i.ToString()))
                        {
                            RateLevel(i);
                        }
                        GUILayout.FlexibleSpace();
                        GUILayout.EndHorizontal();
                    }
                    GUILayout.FlexibleSpace();
                    GUILayout.EndVertical();
                }
                break;
        }
    }
}
