/*
 * Groups PrefabConfig components so that PrefabLibrary.Add can load them together.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabConfigList : MonoBehaviour
{
    public List<PrefabConfig> PrefabConfigs;
}
