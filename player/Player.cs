/*
 * Turns typed command lines into actions on the scene that EngineLoop holds: it sets input and
 * toggle values, calls public methods by reflection, answers the file window, runs frames, or
 * prints the object tree. Execute splits a line into words, keeping a double-quoted run as one
 * word, and dispatches on the first word. It prints any exception instead of letting it escape.
 * Unless the line is blank, a comment or quit, it then runs one more frame and reports whether the
 * engine asked to quit. Every lookup walks the roots through AllObjects, and Find and Call try
 * active objects before inactive ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

/// <summary>
/// Does the host's part for the scripts: takes the user's typed commands as taps on buttons and fields, and runs
/// one frame of the engine after each.
/// </summary>
public class Player
{
	public const float FrameTime = 1f / 30f;

	/// <summary>
	/// Runs one command line; false once the player should stop.
	/// </summary>
	public bool Execute(string line)
	{
		// A quoted run gives its inner text without the quotes; any other run of non-spaces is
		// taken whole. For example, type GameName "My game" gives the words type, GameName and My
		// game.
		List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(d => d.Groups[1].Success ? d.Groups[1].Value : d.Value).ToList();
		// Blank and # lines return before the frame at the end, so they run no frame.
		if (words.Count == 0 || words[0].StartsWith("#"))
		{
			return true;
		}
		string arg = words.Count > 2 ? words[2] : null;
		try
		{
			switch (words[0])
			{
				case "quit":
					return false;
				case "call":
					// While the file window is open, only commands that don't tap the screen get
					// through, such as pick, cancel, frames, wait and show.
					if (TakesClicks())
					{
						Call(words[1], words[2], words.Count > 3 ? words[3] : null);
					}
					break;
				case "type":
					if (TakesClicks())
					{
						// With no third word the field is set to empty.
						Find(words[1]).GetComponent<UIInput>().value = arg ?? string.Empty;
					}
					break;
				case "tick":
					if (TakesClicks())
					{
						// Only the exact word on ticks the box; off, any other word, or no word
						// unticks it.
						Find(words[1]).GetComponent<UIToggle>().value = arg == "on";
					}
					break;
				case "pick":
					UniFileBrowser.use.Pick(words[1]);
					break;
				case "cancel":
					UniFileBrowser.use.Cancel();
					break;
				case "frames":
					// The count starts at 1 and the frame after the switch adds one more, so
					// frames 3 runs two frames here plus that one, three in all.
					for (int i = 1; i < int.Parse(words[1]); i++)
					{
						EngineLoop.Frame(FrameTime);
					}
					break;
				case "wait":
					// Frames run in wall-clock time, with a sleep of (int)33.33 = 33 ms after
					// each. Because frame time adds to the sleep, wait 1 runs at most about 30
					// frames.
					for (DateTime end = DateTime.Now.AddSeconds(double.Parse(words[1])); DateTime.Now < end; Thread.Sleep((int)(FrameTime * 1000)))
					{
						EngineLoop.Frame(FrameTime);
					}
					break;
				case "show":
					Console.Write(Show(words.Count > 1 ? Find(words[1]) : null));
					break;
				default:
					Console.WriteLine("Unknown command: " + words[0]);
					break;
			}
		}
		catch (Exception e)
		{
			// Reflection wraps an exception thrown inside the called method in
			// TargetInvocationException, so the inner one is printed to show the script's own
			// error.
			Console.WriteLine("Exception: " + (e is TargetInvocationException ? e.InnerException : e));
		}
		EngineLoop.Frame(FrameTime);
		return !EngineLoop.quitRequested;
	}

	/// <summary>
	/// While a UI camera's input is switched off (the file window is open) the screen takes no clicks.
	/// </summary>
	static bool TakesClicks()
	{
		// Only UICamera components on active objects are checked; a disabled one on an inactive
		// object doesn't block taps.
		bool open = AllObjects(false).SelectMany(d => d.GetComponents<UICamera>()).Any(d => !d.enabled);
		if (open)
		{
			Console.WriteLine("The file window is open: answer it with pick or cancel");
		}
		return !open;
	}

	static IEnumerable<GameObject> AllObjects(bool inactiveToo)
	{
		return EngineLoop.Roots.ToList().SelectMany(d => EngineLoop.Components<Transform>(d, inactiveToo)).Select(d => d.gameObject);
	}

	/// <summary>
	/// The scene object of that name, depth first, active ones first.
	/// </summary>
	public static GameObject Find(string name)
	{
		// The second walk repeats the active objects, but FirstOrDefault stops at the first match,
		// so an active object wins over an inactive one with the same name.
		GameObject found = AllObjects(false).Concat(AllObjects(true)).FirstOrDefault(d => d.name == name);
		if (found == null)
		{
			throw new ArgumentException("No object named " + name);
		}
		return found;
	}

	static void Call(string target, string methodName, string arg)
	{
		// The target is first matched against the short type name of every component. An object
		// named like a component type is therefore reached through that type.
		List<object> targets = AllObjects(false).Concat(AllObjects(true)).SelectMany(d => d.GetComponents<Component>()).Where(d => d.GetType().Name == target).Cast<object>().ToList();
		if (targets.Count == 0)
		{
			GameObject go = Find(target);
			// The object itself is tried after its components, so GameObject methods such as
			// SetActive can be called as well.
			targets = go.GetComponents<Component>().Cast<object>().Append(go).ToList();
		}
		foreach (object candidate in targets)
		{
			MethodInfo method = candidate.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.FirstOrDefault(d => d.Name == methodName && !d.IsGenericMethod && d.GetParameters().Length >= (arg == null ? 0 : 1) && d.GetParameters().Skip(arg == null ? 0 : 1).All(p => p.IsOptional));
			if (method != null)
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] values = parameters.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
				object result = method.Invoke(candidate, values);
				if (method.ReturnType != typeof(void))
				{
					Console.WriteLine(result);
				}
				return;
			}
		}
		// This is also raised when components match but none of them has a fitting method.
		throw new ArgumentException("No method " + methodName + (arg == null ? "()" : "(arg)") + " on " + target);
	}

	static object Convert(string arg, Type type)
	{
		if (type == typeof(GameObject)) return Find(arg);
		if (type == typeof(bool)) return bool.Parse(arg);
		if (type == typeof(int)) return int.Parse(arg);
		// A float is parsed with the invariant culture, so 0.5 works in any locale. A parameter of
		// a type not listed gets the raw string, and Invoke then throws.
		if (type == typeof(float)) return float.Parse(arg, CultureInfo.InvariantCulture);
		return arg;
	}

	/// <summary>
	/// The active objects under the scene or one object, indented, with what each shows.
	/// </summary>
	public static string Show(GameObject only = null)
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject root in only == null ? EngineLoop.Roots.ToList() : new List<GameObject> { only })
		{
			// An object asked for by name is printed even if it is inactive; its children are not.
			ShowTree(text, root, 0, only != null);
		}
		UniFileBrowser browser = UniFileBrowser.use;
		if (browser != null && browser.FileWindowOpen())
		{
			string kind = browser.folderWindow ? "folder window" : "file window (" + string.Join(", ", browser.extensions) + ")";
			text.AppendLine("[" + kind + " open, " + browser.windowSize.x + "x" + browser.windowSize.y + "]");
		}
		return text.ToString();
	}

	static void ShowTree(StringBuilder text, GameObject go, int depth, bool evenInactive)
	{
		if (!go.activeSelf && !evenInactive)
		{
			return;
		}
		// (hidden) marks an object that is printed but not active in the hierarchy, such as one
		// under an inactive parent.
		text.Append(new string(' ', depth * 2)).Append(go.name).Append(go.activeInHierarchy ? "" : " (hidden)");
		Vector3 at = go.transform.localPosition;
		if (at.x != 0 || at.y != 0 || at.z != 0)
		{
			// The 0.# format keeps at most one decimal, so 12.34 prints as 12.3 and 5 prints as 5.
			text.Append(FormattableString.Invariant($" at=({at.x:0.#}, {at.y:0.#}, {at.z:0.#})"));
		}
		float angle = go.transform.eulerAngles.z;
		// eulerAngles.z lies in 0..360, so this makes it signed: 350 becomes -10. An angle that
		// rounds to 0.0 is left out.
		angle = angle > 180 ? angle - 360 : angle;
		if (Math.Round(angle, 1) != 0)
		{
			text.Append(FormattableString.Invariant($" angle={angle:0.0}"));
		}
		foreach (Component component in go.GetComponents<Component>())
		{
			switch (component)
			{
				// Line breaks are escaped so each object stays on one line. Any label whose green
				// channel is below 1 is tagged (red).
				case UILabel label: text.Append(" label=\"" + label.text.Replace("\n", "\\n").Replace("\r", "\\r") + "\"" + (label.color.g < 1 ? " (red)" : "")); break;
				case UIInput input: text.Append(" input=\"" + input.value + "\""); break;
				case UIToggle toggle: text.Append(toggle.value ? " [x]" : " [ ]"); break;
				case UISprite sprite: text.Append(" sprite=" + sprite.spriteName); break;
				case UITexture picture: text.Append(" texture=" + (picture.mainTexture == null ? "none" : picture.mainTexture.width + "x" + picture.mainTexture.height)); break;
			}
		}
		text.AppendLine();
		foreach (Transform child in go.transform)
		{
			ShowTree(text, child.gameObject, depth + 1, false);
		}
	}
}
