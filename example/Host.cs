// Plays Unity's part for the game: starts the server stand-ins, registers the scenes, loads the
// boot scene and runs one typed command at a time (see Help).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Host
{
	/// <summary>
	/// Execute also returns this text for an unknown first word and when a command is missing
	/// words, which surfaces as an IndexOutOfRangeException.
	/// </summary>
	public const string Help = "commands: press <object> <method> [arg] | type <input> <text> | toggle <toggle> <true|false> | "
		+ "slider <slider> <0..1> | tap [x y] | key <KeyCode> | wait <seconds> | ok | device <id> | show | quit";
	public static Servers.StandIns servers;
	static int shownMessages;	// the server's messages show once, at the next show

	// realTimeFactor 1 paces frames in real time; tests pass 0.
	public static void Start(float realTimeFactor = 1f)
	{
		servers?.Stop();
		Engine.Reset();
		servers = new Servers.StandIns();
		shownMessages = 0;
		servers.Start();
		servers.AddPromoCode("PROMO100");
		servers.AddPromoCode("PROMO200");
		// The scene builders copy these fields when they run, so they must be set before Register
		// and LoadScene.
		Scenes.gameURL = servers.GameURL;
		Scenes.telcoURL = servers.TelcoURL;
		Scenes.promoURL = servers.PromoURL;
		Application.platform = RuntimePlatform.Android;
		Engine.realTimeFactor = realTimeFactor;
		Scenes.Register();
		Engine.LoadScene("Empty");
	}

	// Runs one command and returns what it shows (empty when nothing); the game's own logs print as they happen.
	public static string Execute(string line)
	{
		// RemoveEmptyEntries makes repeated spaces act as one, and a blank line gives no words, so
		// it returns "" without stepping.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(w.Length == 0) return "";
		try
		{
			switch(w[0])
			{
			// Words after the method are joined back into one argument, e.g. "press X Set a b"
			// passes "a b"; with no argument Press looks for a parameterless method.
			case "press": Press(Find(w[1]), w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); break;
			// "type RegInput" with no text clears the field.
			case "type": Widget<UIInput>(w[1]).value = w.Length > 2 ? string.Join(" ", w.Skip(2)) : ""; break;
			case "toggle": Widget<UIToggle>(w[1]).value = bool.Parse(w[2]); break;
			case "slider": Widget<UISlider>(w[1]).value = Number(w[2]); break;
			case "tap":
				// Needs both coordinates: "tap 100" has only two words, so it taps the screen
				// centre and ignores the 100.
				Input.SetMousePosition(w.Length > 2 ? new Vector3(Number(w[1]), Number(w[2]), 0f) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
				Input.PressMouse();
				break;
			case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1], true)); Engine.Step(); break;	// down, then up
			// Returns early, so the extra Step below is skipped.
			case "wait": Engine.Run(Number(w[1])); return "";
			case "device": SystemInfo.deviceUniqueIdentifier = w[1]; break;	// the player picks up another phone
			case "ok":
				// Only the most recently opened dialog, the last in the list, is confirmed.
				if(AndroidMessage.Open.Count == 0) return "no dialog is open";
				AndroidMessage.Open[AndroidMessage.Open.Count - 1].PressOk();
				break;
			case "show": return Show();
			case "quit": return "";
			default: return Help;
			}
			// Each command that breaks out of the switch advances one frame, so its effect is
			// applied before the reply.
			Engine.Step();
			return "";
		}
		catch(IndexOutOfRangeException) { return Help; }
		catch(Exception e) { return "error: " + e.Message; }
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same on every machine locale.
	/// </summary>
	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);
	static T Widget<T>(string name) => Find(name).GetComponent<T>() ?? throw new ArgumentException(name + " has no " + typeof(T).Name);

	// Calls the public method on the object's script that has it, with the argument converted to its parameter.
	static void Press(GameObject go, string method, string arg)
	{
		// Only methods whose parameter count equals argc are matched, so "press X Foo" and "press
		// X Foo 1" can reach different overloads.
		int argc = arg == null ? 0 : 1;
		// GetComponentsInChildren also returns child components; the filter keeps only those on go
		// itself.
		foreach(var mb in go.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == go))
		{
			var m = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argc);
			if(m == null) continue;
			object[] args = null;
			if(argc == 1)
			{
				Type t = m.GetParameters()[0].ParameterType;
				// A GameObject parameter takes the argument as an object name and looks it up.
				// Strings pass through unchanged. Other types are converted, e.g. "3" to an int 3.
				args = new[] { t == typeof(GameObject) ? Find(arg) : t == typeof(string) ? arg : Convert.ChangeType(arg, t, CultureInfo.InvariantCulture) };
			}
			// DoNotWrapExceptions lets the method's own exception reach Execute's catch with its
			// own message.
			m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			return;
		}
		throw new ArgumentException(go.name + " has no public method " + method + (argc == 1 ? "(arg)" : "()"));
	}

	// What the screen shows: panels, labels, sprites, the runner and what is ahead of it, dialogs, and the stand-in server's messages.
	public static string Show()
	{
		var sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		sb.Append("panels: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Shown>().Where(p => Visible(p.transform)).Select(p => p.name)) + "\n");
		foreach(var l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if(l.enabled && l.text != "" && Visible(l.transform)) sb.Append("  " + l.name + ": " + Regex.Replace(l.text, @"\[([0-9A-Fa-f]{6}|-)\]", "").Replace("\n", " / ") + "\n");
		var sprites = UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.enabled && !string.IsNullOrEmpty(s.spriteName) && Visible(s.transform));
		sb.Append("sprites: " + string.Join(", ", sprites.Select(s => s.name + "=" + s.spriteName)) + "\n");
		var widgets = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(w => w is UISlider || w is UIToggle || w is UIInput).Where(w => Visible(w.transform))
			.Select(w => w.name + "=" + (w is UISlider s ? s.value.ToString("0.##", CultureInfo.InvariantCulture) : w is UIToggle t ? t.value.ToString().ToLower() : "\"" + ((UIInput)w).value + "\""));
		if(widgets.Any()) sb.Append("widgets: " + string.Join(", ", widgets) + "\n");
		var gc = GameObject.Find("Controller")?.GetComponent<GameController>();
		if(gc != null && gc.character.gameObject.activeInHierarchy)
		{
			Transform ch = gc.character.transform;
			// Scenes puts the start course at local y -175, so a runner at its built y of -170
			// reads "5".
			sb.Append("runner: " + gc.currentState + " " + gc.currentCharAction + ", feet at y " + (ch.localPosition.y + 175f).ToString("F0") + " above the ground line; ahead:");
			foreach(var c in UnityEngine.Object.FindObjectsOfType<Collider>())
			{
				// World offset times 100 undoes UI Root's 0.01 scale, e.g. a collider edge 2.5
				// world units ahead prints "+250". Only colliders from 40 behind to 1040 ahead are
				// listed.
				float x = (c.bounds.min.x - ch.position.x) * 100f;
				if(x > -40f && x < 1040f && (c.name.StartsWith("Hazard_") || c.name.StartsWith("Gap") || c.name.Contains("Pickup") || c.name == "MysteryBox"))
					sb.Append(" " + c.name + " " + x.ToString("+0;-0"));
			}
			sb.Append("\n");
		}
		foreach(var m in AndroidMessage.Open) sb.Append("dialog: " + m.title + ": " + m.message + " (ok closes it)\n");
		// Only messages added since the last Show are printed, and the index moves past them while
		// servers is locked.
		lock(servers) for(; shownMessages < servers.Messages.Count; shownMessages++) sb.Append("server: " + servers.Messages[shownMessages] + "\n");
		return sb.ToString().TrimEnd();
	}

	/// <summary>
	/// False if t or any ancestor is inactive, or if a Shown ancestor's animator flag is false, or
	/// if its local y is 720 or more from 0. The TweakingPanel at y 1000 is hidden this way. When
	/// flag is null, only the position is checked.
	/// </summary>
	static bool Visible(Transform t)
	{
		for(; t != null; t = t.parent)
		{
			var p = t.GetComponent<Shown>();
			if(!t.gameObject.activeSelf || p != null && (p.flag != null && !p.GetComponent<Animator>().GetBool(p.flag) || Math.Abs(t.localPosition.y) >= 720f))
				return false;
		}
		return true;
	}
}
