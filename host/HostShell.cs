// The start's command shell: what a player does on the Unity host's screen, typed as commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class HostShell
{
	public const string Help = "commands: click PATH [Component.Method] | type PATH TEXT (or a slider's value) | add PATH Component | call Class.Method | touch X Y | pause on|off | disconnect | wait SECONDS | show [PATH] | scene NAME | quit";

	/// <summary>Finds an object by name or path: active ones first (GameObject.Find), then inactive ones.</summary>
	public static GameObject Locate(string path, bool grow = false)
	{
		if (path.Contains("[")) return Walk(path.Trim('/').Split('/'));
		GameObject g = GameObject.Find(path);
		if (g != null) return g;
		if (grow) {
			// a prefab's own buttons that the code never looks up: its placeholder grows them
			string[] p = path.Split('/');
			for (int n = p.Length - 1; n > 0; n--) {
				GameObject head = Locate(string.Join("/", p, 0, n));
				if (head == null) continue;
				if (!head.IsPlaceholder) return null;
				return head.transform.Find(string.Join("/", p, n, p.Length - n)).gameObject;
			}
		}
		return Engine.Find(path.TrimEnd('/'), true);
	}

	// the objects of a path that are missing (plain ones, not grown by a placeholder), under the part that exists
	private static GameObject MakePath(string path)
	{
		GameObject parent = null;
		foreach (string part in path.Split('/')) {
			GameObject next = parent == null ? Locate(part) : parent.transform.Cast<Transform>().FirstOrDefault(t => t.name == part)?.gameObject;
			if (next == null) {
				next = new GameObject(part);
				if (parent != null) next.transform.SetParent(parent.transform, false);
			}
			parent = next;
		}
		return parent;
	}

	// a path with "Name[i]": the i-th (from 0) of the children that share that name
	private static GameObject Walk(string[] parts)
	{
		IEnumerable<Transform> level = Engine.AllSceneObjects().Where(o => o.transform.parent == null).Select(o => o.transform);
		Transform cur = null;
		foreach (string part in parts) {
			string name = part;
			int index = 0, b = part.IndexOf('[');
			if (b >= 0) { name = part.Substring(0, b); index = int.Parse(part.Substring(b + 1, part.Length - b - 2)); }
			cur = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
			if (cur == null) return null;
			level = cur.Cast<Transform>();
		}
		return cur.gameObject;
	}

	/// <summary>Runs one command; returns false on quit. "wait" is returned to the caller through waitSeconds.</summary>
	public static bool Execute(string line, out float waitSeconds)
	{
		waitSeconds = 0;
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] w = line.Split(new[] { ' ' }, 2);
		string cmd = w[0], rest = w.Length > 1 ? w[1].Trim() : "";
		try {
			switch (cmd) {
			case "quit": return false;
			case "wait": waitSeconds = float.Parse(rest, CultureInfo.InvariantCulture); break;
			case "scene": Engine.BuildScene(rest); break;
			case "show": Console.Write(Show(rest)); break;
			case "click": {
				string[] a = rest.Split(' ');
				GameObject g = Locate(a[0], true);
				if (g == null) Console.WriteLine("no object " + a[0]);
				else Engine.Click(g, a.Length > 1 ? a[1] : null);
				break;
			}
			case "type": {
				string[] a = rest.Split(new[] { ' ' }, 2);
				GameObject g = Locate(a[0], true);
				if (g == null) { Console.WriteLine("no object " + a[0]); break; }
				Slider slider = g.GetComponents<Slider>().FirstOrDefault();
				if (slider != null) slider.value = float.Parse(a[1], CultureInfo.InvariantCulture);
				else g.GetComponent<InputField>().text = a.Length > 1 ? a[1] : "";
				break;
			}
			case "add": {
				string[] a = rest.Split(' ');
				GameObject g = Locate(a[0]) ?? MakePath(a[0]);
				Type t = Engine.FindType(a[1]);
				if (t == null) Console.WriteLine("no component " + a[1]);
				else g.AddComponent(t);
				break;
			}
			case "call": {
				int dot = rest.LastIndexOf('.');
				Type t = Engine.FindType(rest.Substring(0, dot));
				MethodInfo m = t == null ? null : t.GetMethod(rest.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (m == null) Console.WriteLine("no public static " + rest + "()");
				else Engine.Post(() => m.Invoke(null, null));
				break;
			}
			// the player's finger: a tap at that screen position for one frame
			case "touch": {
				string[] a = rest.Split(' ');
				Input.Press(new Vector3(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture), 0));
				break;
			}
			// the app goes to the background (on) and comes back (off): Unity tells every script
			case "pause" when rest == "on" || rest == "off": Engine.Broadcast("OnApplicationPause", rest == "on"); break;
			// the network is lost
			case "disconnect": PhotonNetwork.LoseConnection(); break;
			default: Console.WriteLine(Help); break;
			}
		} catch (Exception e) {
			Console.WriteLine(cmd + ": " + e.Message);
		}
		return true;
	}

	/// <summary>The subtree under PATH (or the whole scene): names, active state, texts, slider values, units' HP and place.</summary>
	public static string Show(string path)
	{
		StringBuilder sb = new StringBuilder();
		if (path.Length > 0) {
			GameObject g = Locate(path);
			if (g == null) return "no object " + path + "\n";
			Dump(g.transform, 0, sb);
		} else {
			foreach (GameObject g in Engine.AllSceneObjects().Where(o => o.transform.parent == null)) Dump(g.transform, 0, sb);
		}
		return sb.ToString();
	}

	private static void Dump(Transform t, int depth, StringBuilder sb)
	{
		GameObject g = t.gameObject;
		sb.Append(new string(' ', depth * 2)).Append(g.name);
		if (!g.activeSelf) sb.Append(" (inactive)");
		foreach (Component c in g.GetComponents<Component>()) {
			if (c is Text tx && tx.text.Length > 0) sb.Append(" \"").Append(tx.text.Replace("\n", "\\n")).Append('"');
			else if (c is InputField f) sb.Append(" [input \"").Append(f.text).Append("\"]");
			else if (c is TextMesh tm && tm.text.Length > 0) sb.Append(" \"").Append(tm.text).Append('"');
			else if (c is Slider s) sb.Append(" [slider ").Append(s.value).Append('/').Append(s.maxValue).Append(']');
			else if (c is Button b && (!b.interactable || !b.enabled)) sb.Append(" [disabled]");
			else if (c is UnitHP u) sb.Append(" [hp ").Append(u.getTotalLife()).Append(" at ").Append((Vector2)g.transform.position).Append(']');
		}
		sb.Append('\n');
		foreach (Transform c in t) Dump(c, depth + 1, sb);
	}
}
