using System.Collections.Generic;
using UnityEngine;

// The game's item prefabs. The art is missing: each prefab is a blank placeholder named after its kind and colour.
public class GamePrefabs : MonoBehaviour
{
	public GameObject cage;
	public GameObject emptyCage;
	public GameObject available;
	public List<GameObject> items;

	// A coloured kind has a prefab for each colour; another kind has one, asked for with Random or anyColor.
	public GameObject GetPrefab(ItemKind kind, ColorKind color, bool anyColor) {
		var name = CandyHelper.HasColor(kind) ? kind + " " + color
			: (color == ColorKind.Random || anyColor) ? kind.ToString() : null;
		return items.Find(item => item.name == name);
	}

	public Texture2D GetEditorTexture(ItemKind kind, ColorKind color, bool anyColor) {
		var prefab = GetPrefab(kind, color, anyColor);
		return prefab == null ? null : new Texture2D(1, 1) { name = prefab.name };
	}
}
