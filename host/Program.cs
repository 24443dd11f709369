// The start: a short host that does the engine's part and no more. It builds the named scene in code
// (see the Scenes builders beside this file), then plays it from commands read on standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keeps no state between commands: each command finds its objects and members again by name and
/// reflection, so it always sees the scene as it is now.
/// </summary>
public static class Program
{
	/// <summary>
	/// Returns 1 without a scene when none or an unknown one is named; otherwise builds the scene
	/// once and runs one command per input line until input ends, then returns 0.
	/// </summary>
	public static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.WriteLine("usage: host ride LEVEL... [--endless] | storyscore | editor  [--android]");
			return 1;
		}
		// "ride L1 --endless L2" gives the levels {"L1", "L2"}; the storyscore and editor scenes
		// take none.
		string[] levels = args.Skip(1).Where(a => !a.StartsWith("--")).ToArray();
		if (args.Contains("--android")) Engine.SetPlatform(RuntimePlatform.Android);
		switch (args[0])
		{
			case "ride": Scenes.BuildRide(levels, args.Contains("--endless")); break;
			case "storyscore": Scenes.BuildStoryscore(); break;
			case "editor": Scenes.BuildEditor(); break;
			default: Console.WriteLine("unknown scene: " + args[0]); return 1;
		}
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// A failing command only prints its message and the loop goes on; reflection wraps
			// errors thrown inside property accessors in a TargetInvocationException, hence the
			// inner message first.
			try { Execute(line.Trim()); }
			catch (Exception e) { Console.WriteLine("host: " + line + ": " + (e.InnerException ?? e).Message); }
		}
		return 0;
	}

	/// <summary>
	/// The command is the word before the first space, e.g. "run 0.5" calls Engine.Run(0.5f); blank
	/// lines and lines starting with '#' do nothing, and numbers use the invariant culture, so
	/// "0,5" throws and Main prints it.
	/// </summary>
	static void Execute(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return;
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		switch (command)
		{
			case "run": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
			case "press": case "release": SetButton(rest, command == "press"); break;
			case "mouse": MoveMouse(rest); break;
			case "set": SetPath(rest); break;
			case "show": ShowPath(rest); break;
			case "send": Send(rest); break;
			default: Console.WriteLine("host: unknown command " + command); break;
		}
	}

	/// <summary>
	/// "mouse1" or "Mouse1" holds mouse button 1, the number after the five letters; any other name
	/// is parsed as a KeyCode ignoring case, "space" giving KeyCode.Space.
	/// </summary>
	static void SetButton(string key, bool held)
	{
		if (key.StartsWith("mouse", StringComparison.OrdinalIgnoreCase))
			Engine.SetMouseButton(int.Parse(key.Substring(5)), held);
		else
			Engine.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true), held);
	}

	/// <summary>
	/// "mouse 120 80" sets that screen position; anything else is taken whole as one object name,
	/// spaces included, and the mouse goes where Camera.main projects that object, printed in whole
	/// pixels.
	/// </summary>
	static void MoveMouse(string rest)
	{
		string[] parts = rest.Split(' ');
		float x, y;
		if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
		{
			Engine.SetMousePosition(new Vector3(x, y, 0f));
			return;
		}
		GameObject target = FindObject(rest);
		Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
		Engine.SetMousePosition(new Vector3(screen.x, screen.y, 0f));
		Console.WriteLine("mouse at " + screen.x.ToString("0", CultureInfo.InvariantCulture) + " " + screen.y.ToString("0", CultureInfo.InvariantCulture));
	}

	// OBJECT MESSAGE [ARGUMENT], as NGUI's buttons and the native ad plugin send it: the argument is the
	// object of that name when one exists (the button), otherwise the text (the plugin's string).
	static void Send(string rest)
	{
		string[] parts = rest.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 2) throw new Exception("send needs OBJECT MESSAGE [ARGUMENT]");
		GameObject target = FindObject(parts[0]);
		// ?? binds tighter than ?:, so only the three-piece case looks an object up; split into at
		// most three pieces, the argument keeps its spaces, while the object name can hold none.
		object argument = parts.Length < 3 ? null : (object)GameObject.Find(parts[2]) ?? parts[2];
		target.SendMessage(parts[1], argument);
	}

	static GameObject FindObject(string name)
	{
		GameObject obj = GameObject.Find(name);
		if (obj == null) throw new Exception("no object " + name);
		return obj;
	}

	// PATH is Object/Component.member[.member...]; the object's name may hold spaces and slashes.
	// A PATH without a slash, Class.member[...], names a static member.
	static object Resolve(string path, out string[] members)
	{
		if (path.IndexOf('/') < 0)
		{
			members = path.Split('.').Skip(1).ToArray();
			return FindType(path.Split('.')[0]);
		}
		int slash = path.LastIndexOf('/', path.IndexOf('.') < 0 ? path.Length - 1 : path.IndexOf('.'));
		string objectName = path.Substring(0, slash);
		string[] parts = path.Substring(slash + 1).Split('.');
		GameObject obj = FindObject(objectName);
		members = parts.Skip(1).ToArray();
		if (parts[0] == "GameObject") return obj;
		Type type = FindType(parts[0]);
		object component = type == null ? null : obj.GetComponent(type);
		if (component == null) throw new Exception("no component " + parts[0] + " on " + objectName);
		return component;
	}

	/// <summary>
	/// Tries the bare name, then the UnityEngine namespace, in each loaded assembly; null when none
	/// has the type.
	/// </summary>
	static Type FindType(string name)
	{
		return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
			.FirstOrDefault(t => t != null);
	}

	/// <summary>
	/// Climbs the base types because GetField and GetProperty do not return private members
	/// declared in a base class; a field wins over a property of the same name.
	/// </summary>
	static MemberInfo Member(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MemberInfo member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
			if (member != null) return member;
		}
		throw new Exception("no member " + name + " on " + type.Name);
	}

	static object Get(object target, string name)
	{
		int index;
		if (int.TryParse(name, out index)) return ((System.Collections.IList)target)[index];
		MemberInfo member = Member(target as Type ?? target.GetType(), name);
		object instance = target is Type ? null : target;
		return member is FieldInfo field ? field.GetValue(instance) : ((PropertyInfo)member).GetValue(instance);
	}

	static void Put(object target, string name, object value)
	{
		MemberInfo member = Member(target as Type ?? target.GetType(), name);
		object instance = target is Type ? null : target;
		if (member is FieldInfo field) field.SetValue(instance, value);
		else ((PropertyInfo)member).SetValue(instance, value);
	}

	// Sets the last member, writing value-type members back along the way (transform.position.x ...).
	static object SetChain(object target, string[] members, int index, string value)
	{
		int item;
		if (int.TryParse(members[index], out item))
		{
			System.Collections.IList list = (System.Collections.IList)target;
			list[item] = index == members.Length - 1 ? Parse(list[item].GetType(), value) : SetChain(list[item], members, index + 1, value);
			return target;
		}
		MemberInfo member = Member(target as Type ?? target.GetType(), members[index]);
		Type type = member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType;
		if (index < members.Length - 1 && !type.IsValueType)
			SetChain(Get(target, members[index]), members, index + 1, value);
		else
			Put(target, members[index], index == members.Length - 1 ? Parse(type, value) : SetChain(Get(target, members[index]), members, index + 1, value));
		return target;
	}

	/// <summary>
	/// Vector2, Vector3 and Color take numbers like "0, 5, -1", a Color's alpha being 1 when only
	/// three are given; for primitives and strings the filter drops every piece, so nothing is
	/// parsed as a float and Convert.ChangeType gets the whole text.
	/// </summary>
	static object Parse(Type type, string value)
	{
		if (type.IsEnum) return Enum.Parse(type, value, true);
		float[] n = value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0 && !type.IsPrimitive && type != typeof(string))
			.Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
		if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
		if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The path ends at the first space after the last '/', so "set Main
	/// Camera/CharacterCamera.fadeSpeeds.startToMain 2" skips the space inside the object name and
	/// sets 2; the new value is then echoed by ShowPath.
	/// </summary>
	static void SetPath(string rest)
	{
		int space = rest.IndexOf(' ', Math.Max(0, rest.LastIndexOf('/')));
		string[] members;
		object target = Resolve(rest.Substring(0, space), out members);
		SetChain(target, members, 0, rest.Substring(space + 1).Trim());
		ShowPath(rest.Substring(0, space));
	}

	/// <summary>
	/// Strings are IEnumerable too, so they are kept out of the list branch; other collections
	/// print as "[a, b]".
	/// </summary>
	static void ShowPath(string path)
	{
		string[] members;
		object value = Resolve(path, out members);
		foreach (string name in members) value = Get(value, name);
		if (value is System.Collections.IEnumerable list && !(value is string))
			value = "[" + string.Join(", ", list.Cast<object>().Select(Text)) + "]";
		Console.WriteLine(path + " = " + Text(value));
	}

	/// <summary>
	/// Numbers print with the invariant culture, so 0.5 shows as "0.5" on any locale.
	/// </summary>
	static string Text(object value)
	{
		if (value == null) return "null";
		return value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
	}
}
