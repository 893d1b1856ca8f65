// Stand-in for NGUI (the UI plug-in): children under a parent, buttons and their click delegates.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// This stub only sets parent; NGUI's AddChild also resets transform and layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var child = Object.Instantiate(prefab);
		child.parent = parent;
		return child;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;

	public EventDelegate(Callback callback) { this.callback = callback; }

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (var d in list) d.callback();
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
}
