/*
 * Inspector lists of popups, dialog face textures and music configs, read by PrefabLibrary.Add.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PrefabConfig : MonoBehaviour
{
    public List<IngamePopup> Popups;
    public List<Texture2D> DialogFaces;
    public List<MusicConfig> MusicTracks;
}
