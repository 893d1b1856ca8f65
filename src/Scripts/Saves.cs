using System.Collections;
using UnityEngine;
using Boomlagoon.JSON;

public static class Saves
{
    private const string ProgressKey = "progress";

    /// <summary>
    /// The progress saved on this device, or a new one.
    /// </summary>
    public static Progress LoadProgress()
    {
        var progress = Progress.Deserialize(PlayerPrefs.GetString(ProgressKey));
        if (progress == null)
            return Progress.CreateDefaultSave();
        Debug.Log("SAVE: loaded " + progress.GetDescription());
        return progress;
    }

    /// <summary>
    /// Saves the campaign's progress; a level played from the editor or the server has a progress of its own.
    /// </summary>
    public static void SaveProgress()
    {
        if (The.gameKind != GameKind.Campaign || The.progress == null)
            return;
        PlayerPrefs.SetString(ProgressKey, The.progress.Serialize());
        PlayerPrefs.Save();
    }

    public static void SaveProgressToServer()
    {
        SaveProgress();
        if (The.gameKind != GameKind.Campaign || Auth.currentAuth == null)
            return;
        var data = new JsonObject();
        data.Add("progress", The.progress.Serialize());
        data.Add("description", The.progress.GetPackedNiceDescription());
        Server.SendPostRequest(new Server.Request("progress/save", data), r => Debug.Log("SAVE: sent to server"), r => Debug.LogWarning("SAVE: not sent to server"));
    }
}

public static class OnlineSaves
{
    /// <summary>
    /// Reloads The.progress from this device, then takes the server's save instead where it is better.
    /// </summary>
    public static void Reinit()
    {
        The.progress = Saves.LoadProgress();
        if (Auth.currentAuth == null)
            return;
        Server.SendPostRequest(new Server.Request("progress/load", new JsonObject()), OnServerSave, r => Debug.LogWarning("SAVE: no answer from server"));
    }

    private static void OnServerSave(WWWRequest request)
    {
        var answer = WWWRequestEncoder.DecodeResponse(request, JsonObject.Parse);
        var serverProgress = Progress.Deserialize(answer.GetString("progress"));
        if (serverProgress == null)
            return;
        var description = Progress.GetDescriptionFromText(answer.GetString("description"));
        description.LevelsCompleted = ProgressLogic.GetTotalCompletedLevelsCount(serverProgress).ToString();
        Debug.Log("SAVE: server save " + serverProgress.GetNiceDescription(description));
        if (serverProgress.IsBetterThan(The.progress))
        {
            The.progress = serverProgress;
            Saves.SaveProgress();
        }
    }
}
