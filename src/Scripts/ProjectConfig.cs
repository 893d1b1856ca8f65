/*
 * Holds build and project settings as a MonoBehaviour that The.config loads once from a resource;
 * FullVersion joins Version and LastBuildVersion.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Инфо о билде
/// </summary>
public class ProjectConfig: MonoBehaviour
{
    public int LastBuildVersion;
    public string LastBuildMachine;
    public string LastBuildUser;

    public string BuildDate;
    public string Version;

    public Quality MaxQuality = Quality.Fantastic;
    public List<Language> Languages;
    public List<Language> AudioLanguages;

    public string FullVersion
    {
        // For example, Version "1.2" and build 45 give "1.2.45".
        get { return string.Format("{0}.{1}", Version, LastBuildVersion); }
    }

    public BuildTargetGroup TargetPlatform;

    public string codename;
    public string bundleID;
    public string gameGroup;
    public string iOSAppID;
    public string gamePrefabsPath;
    public string adUnitId;
    public string houseAdId;
}
