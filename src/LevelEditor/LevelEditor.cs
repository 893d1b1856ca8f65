/*
 * Edits one level in an immediate-mode GUI and keeps it in PlayerPrefs under a single key. Start
 * restores the saved JSON or falls back to a new level, then announces it to EditorGui. OnGUI
 * draws the editor each frame and hands it Save, which rewrites the whole level as JSON.
 */
using UnityEngine;

// Scene 4: edits the last edited level (or a new one) with EditorGui, saves every change, plays and publishes it.
public class LevelEditor : MonoBehaviour
{
	const string SavedLevelKey = "editor_level";
	LevelConfig level;
	GamePrefabs prefabs;

	void Start() {
		prefabs = (Resources.Load(The.config.gamePrefabsPath) as GameObject).GetComponent<GamePrefabs>();
		var saved = PlayerPrefs.GetString(SavedLevelKey);
		level = string.IsNullOrEmpty(saved) ? null : LevelConfig.Deserialize(saved, new GameObject("Level").AddComponent<LevelConfig>());
		if (level == null) {
			level = EditorGui.CreateNewLevel();
		}
		EditorGui.OnLevelChanged(level);
	}

	void OnGUI() {
		EditorGui.DrawEditor(level, new Vector2(Screen.width, Screen.height), GetTexture2D, prefabs, Save, 0, GUI.skin);
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(Localization.Get("Play"))) {
			Play();
		}
		if (GUILayout.Button(Localization.Get("Publish"))) {
			Publish();
		}
		GUILayout.EndHorizontal();
	}

	static Texture2D GetTexture2D(GameObject prefab) {
		return new Texture2D(1, 1) { name = prefab.name };
	}

	void Save() {
		PlayerPrefs.SetString(SavedLevelKey, level.Serialize());
		PlayerPrefs.Save();
	}

	public void Play() {
		// The level lives on its own GameObject, so it is kept across the scene load that plays
		// it.
		DontDestroyOnLoad(level);
		ScenesLogic.LoadEditorLevel(level);
	}

	public void Publish() {
		ServerLevels.Publish(level);
	}
}
