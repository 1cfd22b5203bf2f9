// The engine's part that no script holds: what a player's taps, keys and the phone do, as typed
// commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

/// <summary>
/// Each handler reads its words straight from the split line, so a missing word or a malformed
/// number throws. Execute does not catch this; Program prints the message and goes on with the next
/// command.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Printed for any first word not matched below, so "help" or a typo shows it.
	/// </summary>
	public const string Help =
		"scene NAME [editor FILE | solo FILE | SCENE], click METHOD [ARG], set OBJECT VALUE, type OBJECT [TEXT],\n" +
		"touch OBJECT enter|drag|up|exit X Y [ID], mouse down|hold|up X Y, place OBJECT [N], key escape,\n" +
		"pause, resume, wait SECONDS, show [OBJECT], prefs, axes, quit";

	/// <summary>
	/// Carries out one command between frames; returns the seconds to keep running frames before the
	/// next command, or -1 to stop.
	/// </summary>
	public static float Execute(string line, Action<string> print)
	{
		// Empty entries are dropped, so "set  Volume 0.5" with a doubled space still yields three
		// words.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # return 0, so they cost no waiting, though Program
		// still steps one frame after them.
		if (w.Length == 0 || w[0].StartsWith("#")) return 0f;
		// The line after the command word with its inner spaces kept, for arguments that may
		// contain spaces.
		string rest = w.Length > 1 ? line.Trim().Substring(w[0].Length).Trim() : string.Empty;
		switch (w[0])
		{
			case "scene": Scene(w); break;
			// rest starts with the method name, so cutting it off leaves the rest of the line as
			// ARG: "click Select Track One" passes "Track One". With only a method name, ARG is
			// null.
			case "click": Click(w[1], w.Length > 2 ? rest.Substring(w[1].Length).Trim() : null, print); break;
			case "set": Set(Find(w[1]), float.Parse(w[2], CultureInfo.InvariantCulture)); break;
			// The text is everything after the object name and the one character that follows it,
			// spaces included. Without it, the field is emptied.
			case "type": Type(Find(w[1]).GetComponent<InputField>(), w.Length > 2 ? line.Substring(line.IndexOf(w[1]) + w[1].Length + 1) : string.Empty); break;
			// X and Y are screen pixels parsed as floats, and the touch ID defaults to 0.
			case "touch": Touch(Find(w[1]), w[2], new Vector2(F(w[3]), F(w[4])), w.Length > 5 ? int.Parse(w[5]) : 0); break;
			case "mouse": Mouse(w[1], new Vector2(F(w[2]), F(w[3]))); break;
			case "place": Place(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
			// Any "key" command presses Escape, whatever word follows.
			case "key": Driver.PressKey(KeyCode.Escape); break;
			case "pause": Driver.ApplicationPause(true); break;
			case "resume": Driver.ApplicationPause(false); break;
			// Program keeps stepping frames for this many seconds before it takes the next
			// command.
			case "wait": return F(w[1]);
			case "show": print(w.Length > 1 ? Fields(Find(w[1])) : Texts()); break;
			case "prefs": print(File.Exists(Prefs) ? File.ReadAllText(Prefs).TrimEnd() : "(none)"); break;
			case "axes": print("Horizontal " + CrossPlatformInputManager.GetAxis("Horizontal") + ", Vertical " + CrossPlatformInputManager.GetAxis("Vertical")); break;
			// A negative result ends Program's loop.
			case "quit": return -1f;
			default: print(Help); break;
		}
		return 0f;
	}

	/// <summary>
	/// Lies under Driver.dataPath, which Program sets from --data.
	/// </summary>
	static string Prefs => Path.Combine(Driver.dataPath, "prefs.txt");

	/// <summary>
	/// Invariant culture makes "0.5" parse the same under any system locale.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// Sets what the scenes that lead to this one would set, then loads it.
	/// </summary>
	static void Scene(string[] w)
	{
		// "scene Match editor FILE" and "scene Match solo FILE" load a map first, and any third
		// word other than editor takes the solo branch. FILE is used as given if it exists, else
		// it is looked up under the data folder.
		if (w[1] == "Match" && w.Length > 3)
		{
			string file = Path.GetFileName(w[3]);
			string path = File.Exists(w[3]) ? w[3] : Path.Combine(Driver.dataPath, w[3]);
			GlobalStaticVariables.mapCache = File.ReadAllText(path);
			if (w[2] == "editor")
			{
				GlobalStaticVariables.matchState = (int)GlobalStaticVariables.matchStates.multiplayerAllAtOnce;
			}
			else
			{
				GlobalStaticVariables.matchState = (int)GlobalStaticVariables.matchStates.soloPlay;
				// The solo list holds just this one map, in slot 0.
				GlobalStaticVariables.soloPlayTracksFilenames = new[] { file };
				GlobalStaticVariables.soloPlayTracksTimes = new[] { "99999|0|0|0" };
				GlobalStaticVariables.soloPlayMapSlotIdx = 0;
			}
		}
		// "scene PleaseWait Match" stores the scene that PleaseWait is to go on to.
		if (w[1] == "PleaseWait" && w.Length > 2)
		{
			GlobalStaticVariables.loadScene = w[2];
		}
		// Loaded last, so the new scene's scripts find the globals already set.
		Driver.LoadScene(w[1]);
	}

	/// <summary>
	/// Active scripts, newest first, so that an open dialog answers before the screen under it.
	/// </summary>
	static IEnumerable<MonoBehaviour> Scripts()
	{
		// Inactive objects and disabled scripts are skipped, and destroyed objects compare equal
		// to null and drop out.
		return Driver.sceneObjects.Where(go => go != null && go.activeInHierarchy).Reverse()
			.SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(m => m.enabled);
	}

	/// <summary>
	/// A button: the public method of that name. ARG is its argument, or, for a method without
	/// one, the name or a text of the object to tap (e.g. one map of the list).
	/// </summary>
	static void Click(string method, string arg, Action<string> print)
	{
		foreach (MonoBehaviour m in Scripts())
		{
			MethodInfo mi = m.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
			if (mi == null) continue;
			ParameterInfo[] ps = mi.GetParameters();
			// A parameterless method called with ARG only counts on a script whose object has that
			// name, or holds a Text (even an inactive one) reading ARG. Of several map items that
			// share the method, that picks the one showing "Track One".
			if (ps.Length == 0 && arg != null && m.gameObject.name != arg
				&& !m.GetComponentsInChildren<Text>(true).Any(t => t.text == arg)) continue;
			// A method with a parameter gets ARG converted to the parameter's type, so "3" becomes
			// the int 3 for an int parameter.
			object[] args = ps.Length == 0 ? new object[0]
				: new[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
			object result = mi.Invoke(m, args);
			// Invoking an iterator method does not run its body, so it is started as a coroutine
			// on the script to run over the next frames.
			if (result is System.Collections.IEnumerator routine) m.StartCoroutine(routine);
			// Only the first matching script is called.
			return;
		}
		print("no button " + method);
	}

	static GameObject Find(string name)
	{
		// The newest active object of that name wins. An inactive one is found only when no active
		// one exists, so show and set can still reach hidden objects.
		GameObject found = Driver.sceneObjects.LastOrDefault(go => go != null && go.name == name && go.activeInHierarchy)
			?? Driver.sceneObjects.LastOrDefault(go => go != null && go.name == name);
		if (found == null) throw new ArgumentException("no object " + name);
		return found;
	}

	static void Set(GameObject go, float value)
	{
		// The first of Slider, Scrollbar or Toggle found is set. A Toggle is on for any non-zero
		// value, and an object with none of them is left as it is.
		if (go.GetComponent<Slider>() != null) go.GetComponent<Slider>().value = value;
		else if (go.GetComponent<Scrollbar>() != null) go.GetComponent<Scrollbar>().value = value;
		else if (go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().isOn = value != 0f;
	}

	/// <summary>
	/// Replaces the field's text by what is typed, each character passing the field's validation.
	/// </summary>
	static void Type(InputField field, string text)
	{
		// Each character is offered to onValidateInput with the text so far and the end as insert
		// position, and a '\0' answer drops the character.
		field.text = string.Empty;
		foreach (char ch in text)
		{
			char c = field.onValidateInput != null ? field.onValidateInput(field.text, field.text.Length, ch) : ch;
			if (c != '\0') field.text += c;
		}
		// Fires once with the final text, as leaving the field would; the Player scene saves the
		// nickname on it.
		field.onEndEdit.Invoke(field.text);
	}

	static void Touch(GameObject go, string phase, Vector2 position, int id)
	{
		PointerEventData data = new PointerEventData(EventSystem.current) { pointerId = id, position = position };
		// Only the object's own components receive the event, not its parents or children. "enter"
		// sends pointer-down before pointer-enter on each component.
		foreach (Component c in go.GetComponents<Component>())
		{
			if (phase == "enter" && c is IPointerDownHandler down) down.OnPointerDown(data);
			if (phase == "enter" && c is IPointerEnterHandler enter) enter.OnPointerEnter(data);
			if (phase == "drag" && c is IDragHandler drag) drag.OnDrag(data);
			if (phase == "up" && c is IPointerUpHandler up) up.OnPointerUp(data);
			if (phase == "exit" && c is IPointerExitHandler exit) exit.OnPointerExit(data);
		}
	}

	static void Mouse(string phase, Vector2 position)
	{
		// Any phase word other than down or hold releases the button.
		if (phase == "down") Driver.MouseDown(position);
		else if (phase == "hold") Driver.MouseHold(position);
		else Driver.MouseUp(position);
	}

	/// <summary>
	/// Moves the player's car to where the N-th object of that name stands, as driving there would.
	/// </summary>
	static void Place(string name, int n)
	{
		// N counts from 1 among the active objects of that name, in sceneObjects order, and an N
		// past the count throws. Only the position changes, not the rotation or velocity.
		GameObject target = Driver.sceneObjects.Where(go => go != null && go.name == name && go.activeInHierarchy).ElementAt(n - 1);
		// Outside the Match scene there is no MatchGameController and this throws, which Program
		// reports.
		Rigidbody car = UnityEngine.Object.FindObjectOfType<MatchGameController>().playerCar.GetComponent<Rigidbody>();
		car.position = target.transform.position;
	}

	static string Texts()
	{
		// active is a lazy query, evaluated afresh for each of the three parts below.
		IEnumerable<GameObject> active = Driver.sceneObjects.Where(go => go != null && go.activeInHierarchy);
		// Non-empty Text lines come first, then every InputField even when empty, then active
		// cloned objects with a script, such as opened dialogs.
		return string.Join("\n", active.SelectMany(go => go.GetComponents<Text>()).Where(t => !string.IsNullOrEmpty(t.text))
			.Select(t => t.gameObject.name + ": " + t.text)
			.Concat(active.SelectMany(go => go.GetComponents<InputField>()).Select(f => f.gameObject.name + ": " + f.text))
			.Concat(active.Where(go => go.name.EndsWith("(Clone)") && go.GetComponent<MonoBehaviour>() != null).Select(go => "open: " + go.name)));
	}

	static string Fields(GameObject go)
	{
		// activeSelf is the object's own flag, so an object under an inactive parent is not marked
		// inactive.
		List<string> lines = new List<string> { go.name + (go.activeSelf ? "" : " (inactive)") + " at " + go.transform.position };
		foreach (Component c in go.GetComponents<Component>())
		{
			lines.Add("  " + c.GetType().Name);
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object v = f.GetValue(c);
				// Only strings and value types are printed; references and nulls are skipped.
				if (v is string || v is ValueType) lines.Add("    " + f.Name + " = " + v);
			}
			if (c is Renderer r) lines.Add("    colors = " + string.Join(", ", r.sharedMaterials.Select(m => m.color)));
			// Each name is read by reflection on any component type that has it, such as value on
			// a Slider, isOn on a Toggle or velocity on a Rigidbody.
			foreach (string p in new[] { "text", "value", "isOn", "velocity", "isKinematic", "color" })
			{
				PropertyInfo pi = c.GetType().GetProperty(p);
				if (pi != null) lines.Add("    " + p + " = " + pi.GetValue(c));
			}
		}
		return string.Join("\n", lines);
	}
}
