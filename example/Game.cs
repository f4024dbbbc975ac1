// The player's host side: starts the server stand-in, builds the scene, plays frames and runs the
// commands that stand for a user's taps and the Android app's messages.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Server;
using UnityEngine;

namespace Example
{
	public class Game : IDisposable
	{
		public readonly AppServer server;

		public static string RepoRoot()
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "assets"))) {
				// Trimming the trailing '/' makes GetDirectoryName return the parent. For example,
				// "/r/bin/" becomes "/r/bin" and then "/r". The walk stops at the first ancestor
				// that holds an assets folder.
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			}
			return dir;
		}

		/// <summary>
		/// A fresh engine, the server on dataDir (the sample data by default) and the scene.
		/// </summary>
		public Game(string dataDir = null)
		{
			// Both the default culture and the current culture are set to invariant, so threads
			// started later also parse and print '.' decimals.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string root = RepoRoot();
			// The server starts first because the scene needs its address. Its port also names the
			// persistent data folder, so each Game gets a separate folder.
			server = AppServer.Start(dataDir ?? Path.Combine(root, "stubs", "Server", "data"));
			// The engine is reset before any scene state is set, and the scene is built last.
			PlayerLoop.Reset();
			Application.dataPath = root;
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-" + server.Port);
			Directory.CreateDirectory(Application.persistentDataPath);
			AppScene.Build(server.Address);
		}

		public void Dispose()
		{
			server.Dispose();
		}

		public void Wait(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			// The do-while plays at least one frame even for zero or negative seconds. It stops
			// early once PlayerLoop.quit is set.
			do {
				PlayerLoop.Frame();
			} while (Time.realtimeSinceStartup < end && !PlayerLoop.quit);
		}

		/// <summary>
		/// Finds an object by a path of names from a root; "#N" stands for the N-th child.
		/// </summary>
		public static GameObject Find(string path)
		{
			string[] names = path.Split('/');
			Transform current = null;
			// The first root with a matching name wins. Under it, each name takes the first
			// matching child, and "#N" takes child N or null when it is out of range. For example,
			// "UI Root/Main/#0" is Main's first child.
			foreach (GameObject root in PlayerLoop.roots) {
				if (root.name == names[0]) {
					current = root.transform;
					break;
				}
			}
			for (int i = 1; i < names.Length && current != null; i++) {
				if (names[i].StartsWith("#")) {
					int index = int.Parse(names[i].Substring(1));
					current = index < current.childCount ? current.GetChild(index) : null;
					continue;
				}
				Transform next = null;
				for (int c = 0; c < current.childCount && next == null; c++) {
					if (current.GetChild(c).name == names[i]) {
						next = current.GetChild(c);
					}
				}
				current = next;
			}
			return current != null ? current.gameObject : null;
		}

		/// <summary>
		/// Runs one command line; see README.md for the commands.
		/// </summary>
		public void Run(string line)
		{
			line = line.Trim();
			// Blank lines and lines starting with '#' are skipped. wait and touch take no object
			// path, so they are handled before the lookup.
			if (line == string.Empty || line.StartsWith("#")) {
				return;
			}
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			if (command == "wait") {
				Wait(float.Parse(rest, CultureInfo.InvariantCulture));
				return;
			}
			if (command == "touch") {
				Touch(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
				return;
			}
			string path = rest;
			string arg = string.Empty;
			// A path containing spaces must be quoted; otherwise it ends at the first space. For
			// example, click UI Root/Main looks for a root named "UI", while click "UI Root/Main"
			// finds Main.
			if (rest.StartsWith("\"")) {
				int close = rest.IndexOf('"', 1);
				path = rest.Substring(1, close - 1);
				arg = rest.Substring(close + 1).Trim();
			} else if (rest.IndexOf(' ') >= 0) {
				path = rest.Substring(0, rest.IndexOf(' '));
				arg = rest.Substring(rest.IndexOf(' ') + 1).Trim();
			}
			GameObject target = Find(path);
			if (target == null) {
				PlayerLoop.output("no such object: " + path);
				return;
			}
			// show works on hidden objects, but every command below requires the object to be
			// active in the hierarchy.
			if (command == "show") {
				PlayerLoop.output(Show(target, path));
				return;
			}
			if (!target.activeInHierarchy) {
				PlayerLoop.output("not shown: " + path);
				return;
			}
			switch (command) {
			case "click":
				// SendMessage reaches every component on the target, so each OnClick handler there
				// runs.
				target.SendMessage("OnClick");
				break;
			case "press":
			case "release":
				target.SendMessage("OnPress", command == "press");
				break;
			case "slide":
				target.GetComponent<UIProgressBar>().value = float.Parse(arg, CultureInfo.InvariantCulture);
				break;
			case "drag":
				UIScrollView view = target.GetComponent<UIScrollView>();
				float amount = float.Parse(arg, CultureInfo.InvariantCulture);
				// The same amount is used on both axes. onDragFinished is then called directly,
				// since no real drag happens to raise it.
				view.SetDragAmount(amount, amount, true);
				if (view.onDragFinished != null) {
					view.onDragFinished();
				}
				break;
			case "tap":
				target.SendMessage("OnMouseDown");
				// The frame between mouse down and mouse up lets per-frame code see the press.
				PlayerLoop.Frame();
				target.SendMessage("OnMouseUp");
				break;
			case "send":
				// Everything after the method name goes as a single string argument. For example,
				// send X OnMsg a b calls OnMsg with "a b".
				int split = arg.IndexOf(' ');
				if (split < 0) {
					target.SendMessage(arg);
				} else {
					target.SendMessage(arg.Substring(0, split), arg.Substring(split + 1));
				}
				break;
			default:
				PlayerLoop.output("unknown command: " + command);
				break;
			}
		}

		// One frame with one or two touches on the 3D view: X Y DX DY [X2 Y2 PHASE2].
		void Touch(string[] args)
		{
			// Only the first six values are numbers; args[6] names the second touch's TouchPhase.
			// For example, touch 100 200 5 0 moves one finger by (5, 0). The first touch is always
			// Moved, and the second carries no delta.
			float[] v = Array.ConvertAll(args.Length > 6 ? args[..6] : args, a => float.Parse(a, CultureInfo.InvariantCulture));
			Touch first = new Touch { position = new Vector2(v[0], v[1]), deltaPosition = new Vector2(v[2], v[3]), phase = TouchPhase.Moved };
			if (args.Length > 6) {
				Touch second = new Touch { fingerId = 1, position = new Vector2(v[4], v[5]), phase = Enum.Parse<TouchPhase>(args[6]) };
				Input.touches = new Touch[] { first, second };
			} else {
				Input.touches = new Touch[] { first };
			}
			// UI Root is hovered during the frame. The touches are cleared afterwards, so later
			// frames see none.
			UICamera.hoveredObject = Find("UI Root");
			PlayerLoop.Frame();
			Input.touches = new Touch[0];
		}

		/// <summary>
		/// The object as the show command prints it: its state, components and children.
		/// </summary>
		public static string Show(GameObject go, string path)
		{
			StringBuilder text = new StringBuilder();
			Transform t = go.transform;
			// An object that is active itself but inside an inactive parent is reported as hidden
			// by a parent.
			text.Append(path).Append(go.activeInHierarchy ? " (active)" : go.activeSelf ? " (hidden by a parent)" : " (inactive)")
				.Append(" position ").Append(t.position).Append(" rotation ").Append(t.eulerAngles)
				.Append(" local ").Append(t.localPosition).Append(" scale ").Append(t.localScale).AppendLine();
			foreach (Component component in go.GetComponents<Component>()) {
				if (component is Transform) {
					continue;
				}
				text.Append("  ").Append(component.GetType().Name).Append(':');
				foreach (MemberInfo member in component.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)) {
					// Members declared by Unity's engine types are skipped, except on Animation
					// and Renderer. This lists script fields without engine properties such as
					// transform.
					if (member.DeclaringType.Assembly == typeof(Component).Assembly && !(component is Animation || component is Renderer)) {
						continue;
					}
					object value;
					// Members whose getters throw are skipped. Methods and events get a null value
					// and are dropped by the type check below.
					try {
						value = member is FieldInfo f ? f.GetValue(component)
							: member is PropertyInfo p && p.GetIndexParameters().Length == 0 && p.CanRead ? p.GetValue(component) : null;
					} catch (Exception) {
						continue;
					}
					if (member is FieldInfo || member is PropertyInfo) {
						string shown = Value(value);
						if (shown != null) {
							text.Append(' ').Append(member.Name).Append('=').Append(shown);
						}
					}
				}
				if (component is Animation anim) {
					foreach (AnimationState state in anim) {
						text.Append(" [").Append(state.name).Append(state.enabled ? " playing" : "").Append(" time=")
							.Append(state.time.ToString("0.###")).Append(" layer=").Append(state.layer)
							.Append(" sampled=").Append(state.clip.sampledTime.ToString("0.###")).Append(']');
					}
				}
				text.AppendLine();
			}
			for (int i = 0; i < t.childCount; i++) {
				Transform child = t.GetChild(i);
				// Children are listed with the same #N index that Find accepts.
				text.Append("  #").Append(i).Append(' ').Append(child.name).Append(child.gameObject.activeSelf ? "" : " (inactive)").AppendLine();
			}
			return text.ToString().TrimEnd();
		}

		// A plain value as text; null for what show leaves out.
		static string Value(object value)
		{
			// A null result leaves the member out of show. Destroyed Unity objects test false and
			// are left out too. A list containing any item that cannot be shown prints only its
			// count, such as "3 items".
			switch (value) {
			case null:
				return null;
			case string s:
				return "\"" + s + "\"";
			case float f:
				return f.ToString("0.###", CultureInfo.InvariantCulture);
			case Material m:
				Texture2D tex = m.mainTexture as Texture2D;
				return m.name + "(" + m.shader.name + " color " + m.color + (tex == null ? "" : " texture " + tex.width + "x" + tex.height + " mean " + Mean(tex)) + ")";
			case UnityEngine.Object o:
				return o ? o.name : null;
			case EventDelegate d:
				return d.target ? d.target.GetType().Name + "." + d.methodName : "(callback)";
			case IList list:
				StringBuilder items = new StringBuilder("[");
				foreach (object item in list) {
					string shown = Value(item);
					if (shown == null) {
						return list.Count + " items";
					}
					items.Append(items.Length > 1 ? ", " : "").Append(shown);
				}
				return items.Append(']').ToString();
			default:
				// Primitives, enums and UnityEngine value types such as Vector3 or Color print
				// through the invariant culture. Any other type is left out.
				return value.GetType().IsPrimitive || value.GetType().IsEnum || value.GetType().Namespace == "UnityEngine" ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
			}
		}

		public static Color32 Mean(Texture2D texture)
		{
			long r = 0, g = 0, b = 0, a = 0;
			Color32[] pixels = texture.GetPixels32();
			foreach (Color32 p in pixels) {
				r += p.r; g += p.g; b += p.b; a += p.a;
			}
			// Long sums avoid overflow on large textures. n is at least 1, so an empty texture
			// gives (0, 0, 0, 0). For example, (255, 0, 0, 255) and (0, 0, 255, 255) average to
			// (127, 0, 127, 255).
			int n = Math.Max(1, pixels.Length);
			return new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
		}
	}
}
