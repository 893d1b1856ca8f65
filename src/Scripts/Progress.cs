/*
 * Holds save data: artifacts, per-campaign progress and booster counts. It provides JSON
 * round-tripping and helpers that describe a save. DeserializeJson rebuilds the campaign and
 * booster tables from their named JSON objects, parsing the keys back into enums. SerializeJson
 * writes the same sections plus a "_t" tag, and neither method reads or writes Artifacts. Each
 * member name is pushed to PintHelper before its value is handled and popped afterwards, so these
 * pairs must stay balanced. IsBetterThan compares saves only by the number of completed levels.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public class Progress
{
#region Game data

    public DictionaryFixed<int, Artifact> Artifacts = new DictionaryFixed<int, Artifact>();
    public DictionaryFixed<Campaign, CampaignProgress> ProgressByCampaign = new DictionaryFixed<Campaign, CampaignProgress>();
    public DictionaryFixed<SpellKind, pint> Boosters = new DictionaryFixed<SpellKind, pint>();

#endregion

	/// <summary>
	/// On first request an empty CampaignProgress is created and stored, so callers always receive
	/// an entry held in ProgressByCampaign.
	/// </summary>
	public CampaignProgress GetCampaignProgress(Campaign campaign)
	{
		CampaignProgress campaignProgress;
		if (!ProgressByCampaign.TryGetValue(campaign, out campaignProgress))
		{
			campaignProgress = new CampaignProgress();
			ProgressByCampaign.Add(campaign, campaignProgress);
		}
		return campaignProgress;
	}

	#region Serialization

	public static Progress Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	/// <summary>
	/// Returns null for a null source. A missing section keeps the empty table created with the new
	/// Progress.
	/// </summary>
	public static Progress DeserializeJson(JsonObject source)
	{
		if (source == null)
			return null;

        var res = new Progress();

        PintHelper.PushMemberName("ProgressByCampaign");
        var progressByCampaign = source.GetObject("ProgressByCampaign");
        if (progressByCampaign != null)
        {
            res.ProgressByCampaign = new DictionaryFixed<Campaign, CampaignProgress>();
            foreach (var progressByCampaignPair in progressByCampaign)
            {
                // A key that fails to parse is logged and stored under Campaign.None rather than
                // aborting the load; the same holds for SpellKind.None below.
                Campaign campaign = Campaign.None;
                try
                {
                    campaign = (Campaign)Enum.Parse(typeof(Campaign), Utils.DecodeEncodedNonAsciiCharacters(progressByCampaignPair.Key));
                }
                catch (Exception e)
                {
                    Debug.LogError("Enum parse error " + e);
                }
                PintHelper.PushMemberName(campaign.ToString());
				CampaignProgress item = CampaignProgress.DeserializeJson(progressByCampaignPair.Value.Obj);
                PintHelper.PopMemberName();
                res.ProgressByCampaign.Add(campaign, item);
            }
        }
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("Boosters");
        var boosters = source.GetObject("Boosters");
        if (boosters != null)
        {
            res.Boosters = new DictionaryFixed<SpellKind, pint>();
            foreach (var boosterPair in boosters)
            {
                SpellKind boosterKind = SpellKind.None;
                try
                {
                    boosterKind = (SpellKind)Enum.Parse(typeof(SpellKind), Utils.DecodeEncodedNonAsciiCharacters(boosterPair.Key));
                }
                catch (Exception e)
                {
                    Debug.LogError("Enum parse error " + e);
                }
                PintHelper.PushMemberName(boosterKind.ToString());
                pint boosterValue = pint.Parse(boosterPair.Value);
                PintHelper.PopMemberName();
                res.Boosters.Add(boosterKind, boosterValue);
            }
        }
        PintHelper.PopMemberName();

        return res;
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}

    public JsonObject SerializeJson()
    {
		var source = new JsonObject();

        // DeserializeJson never reads this tag.
        source.Add("_t", "Progress");

        PintHelper.PushMemberName("ProgressByCampaign");
        if (ProgressByCampaign != null)
        {
            var progressByCampaign = new JsonObject();
            foreach (var progressByCampaignPair in ProgressByCampaign)
            {
                PintHelper.PushMemberName(progressByCampaignPair.Key.ToString());
                if (progressByCampaign != null)
                    progressByCampaign.Add(progressByCampaignPair.Key.ToString(), progressByCampaignPair.Value.SerializeJson());
                PintHelper.PopMemberName();
            }
            source.Add("ProgressByCampaign", progressByCampaign);
        }
        PintHelper.PopMemberName();

        PintHelper.PushMemberName("Boosters");
        if (Boosters != null)
        {
            var boosters = new JsonObject();
            foreach (var boosterPair in Boosters)
            {
                PintHelper.PushMemberName(boosterPair.Key.ToString());
                boosters.Add(boosterPair.Key.ToString(), boosterPair.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            source.Add("Boosters", boosters);
        }
        PintHelper.PopMemberName();

		return source;
    }
	#endregion

	/// <summary>
	/// Fills the localized SaveDescription pattern with device as {0}, date-time as {1} and level
	/// count as {2}, all taken from the passed description rather than this save.
	/// </summary>
	public string GetNiceDescription(SaveNiceDescription niceDescription)
	{
		return string.Format(Localization.Get("SaveDescription"), niceDescription.Device, niceDescription.DateTime, niceDescription.LevelsCompleted);
	}

	/// <summary>
	/// The first ';' field becomes DateTime and the second becomes Device. LevelsCompleted is left
	/// unset, so a third field is ignored.
	/// </summary>
	public static SaveNiceDescription GetDescriptionFromText(string descr)
	{
		SaveNiceDescription res = new SaveNiceDescription();
		string[] lines = descr.Split(';');
		if (lines.Length > 0)
		{
			res.DateTime = lines[0];
		}
		else
		{
			res.DateTime = descr.Substring(0, 17);
		}
		if (lines.Length > 1)
		{
			res.Device = lines[1];
		}
		return res;
	}

    /// <summary>
    /// Fields follow the order GetDescriptionFromText reads: the time to the minute, the device
    /// name, then the completed level count.
    /// </summary>
    public string GetPackedNiceDescription()
	{
		System.Text.StringBuilder s = new System.Text.StringBuilder();
		Utils.AppendSemicolon(s, string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
		Utils.AppendSemicolon(s, Utils.GetDeviceName());
		Utils.AppendSemicolon(s, ProgressLogic.GetTotalCompletedLevelsCount(this).ToString());
		return s.ToString();
	}

    public string GetDescription()
	{
		return string.Format("Completed: {0}", ProgressLogic.GetTotalCompletedLevelsCount(this));
	}

	/// <summary>
	/// Returns an empty Progress; only the log line sets it apart from new Progress().
	/// </summary>
	public static Progress CreateDefaultSave()
	{
		Debug.Log("SAVE: CreateDefaultSave");
		return new Progress();
	}

	public void Check()
	{
	}

	/// <summary>
	/// The comparison is strict, so saves with 12 and 12 completed levels return false both ways.
	/// </summary>
	public bool IsBetterThan(Progress otherProgress)
	{
		return ProgressLogic.GetTotalCompletedLevelsCount(this) > ProgressLogic.GetTotalCompletedLevelsCount(otherProgress);
	}
}
