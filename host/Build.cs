// The engine's part that no script holds: helpers that put blank placeholder objects together the
// way a scene file would.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
	/// <summary>
	/// The canvas scaler of the screen, the same size as the stand-in's screen.
	/// </summary>
	public static CanvasScaler canvasScaler;

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static GameObject UI(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.AddComponent<Image>();
		((RectTransform)go.transform).sizeDelta = new Vector2(200, 200);
		return go;
	}

	public static T Add<T>(string name, GameObject parent) where T : Component
	{
		GameObject go = typeof(T).Namespace == "UnityEngine.UI" ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Gives every public UI field of a script that is still empty an object of its own, named after
	/// the field, as the scene's inspector would.
	/// </summary>
	public static void Fill(MonoBehaviour script, GameObject parent)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(script) as UnityEngine.Object != null) continue;
			Type t = f.FieldType;
			object value = null;
			if (t == typeof(GameObject)) value = UI(f.Name, parent);
			else if (t == typeof(CanvasScaler)) value = canvasScaler;
			else if (typeof(Component).IsAssignableFrom(t) && t.Namespace == "UnityEngine.UI") value = Add(t, f.Name, parent);
			if (value != null) f.SetValue(script, value);
		}
	}

	static Component Add(Type t, string name, GameObject parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent(t);
	}

	/// <summary>
	/// A prefab with its script, its UI filled in.
	/// </summary>
	public static GameObject Prefab<T>(string name) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		Fill(go.AddComponent<T>(), go);
		Driver.MakePrefab(go);
		return go;
	}

	public static MeshRenderer Renderer(GameObject go, int materials)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		Material[] m = new Material[materials];
		for (int i = 0; i < materials; i++) m[i] = new Material();
		r.sharedMaterials = m;
		return r;
	}

	public static Texture2D Texture(int size)
	{
		Texture2D tex = new Texture2D(size, size);
		for (int x = 0; x < size; x++)
			for (int y = 0; y < size; y++)
				tex.SetPixel(x, y, Color.white);
		tex.Apply();
		return tex;
	}

	/// <summary>
	/// A colour swatch: the hue runs along x, the brightness along y.
	/// </summary>
	public static Texture2D Swatch(int size)
	{
		Texture2D tex = new Texture2D(size, size);
		for (int x = 0; x < size; x++)
		{
			float h = x * 6f / size;
			int i = (int)h;
			float f = h - i;
			float[] rgb = i switch
			{
				0 => new[] { 1f, f, 0f }, 1 => new[] { 1 - f, 1f, 0f }, 2 => new[] { 0f, 1f, f },
				3 => new[] { 0f, 1 - f, 1f }, 4 => new[] { f, 0f, 1f }, _ => new[] { 1f, 0f, 1 - f }
			};
			for (int y = 0; y < size; y++)
			{
				float v = (y + 1f) / size;
				tex.SetPixel(x, y, new Color(rgb[0] * v, rgb[1] * v, rgb[2] * v));
			}
		}
		tex.Apply();
		return tex;
	}
}
