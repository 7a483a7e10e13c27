// Stand-in for the player's screen and fingers: reads commands, one a line, and runs the game
// between them. `Type.Method args` taps a public method on the active component of that type;
// `@Name` or `@"text"` picks the object; `back`, `wait S`, `focus true|false`, `show`, `quit`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>Starts the game from scene 0 and plays the commands until quit or end of input.</summary>
        public static void Run(SceneDef[] table, TextReader input)
        {
            Host.Reset();
            Host.Boot(table);
            string line;
            while (!Host.quitDone && (line = input.ReadLine()) != null)
            {
                Execute(line);
            }
            Host.Quit();
        }

        /// <summary>Runs one command line; returns false when it could not be carried out.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            List<string> words = Split(line);
            switch (words[0])
            {
                case "show":
                    Show();
                    return true;
                case "back":
                    Host.escapeUp = true;
                    Host.Frame();
                    return true;
                case "wait":
                    if (words.Count < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
                        return Fail("wait needs seconds, e.g. wait 2");
                    Host.Wait(s);
                    return true;
                case "focus":
                    if (words.Count < 2 || !bool.TryParse(words[1], out bool focus)) return Fail("focus needs true or false");
                    Host.Focus(focus);
                    return true;
                case "quit":
                    Host.Quit();
                    return true;
            }
            if (line.StartsWith("@\""))
            {
                int end = line.IndexOf('"', 2);
                if (end < 0) return Fail("@\" needs its closing quote");
                List<string> rest = Split(line.Substring(end + 1));
                return Call(rest, line.Substring(2, end - 2));
            }
            return Call(words, null);
        }

        static bool Fail(string message)
        {
            Host.Out("error: " + message);
            return false;
        }

        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any) words.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any) words.Add(current.ToString());
            return words;
        }

        static bool Call(List<string> words, string targetText)
        {
            string targetName = null;
            int i = 0;
            if (words[0].StartsWith("@"))
            {
                targetName = words[0].Substring(1);
                i = 1;
            }
            if (i >= words.Count) return Fail("missing Type.Method");
            string[] call = words[i].Split('.');
            if (call.Length != 2) return Fail("expected Type.Method, got " + words[i]);
            Type type = FindType(call[0]);
            if (type == null) return Fail("no component type " + call[0]);
            string[] args = words.Skip(i + 1).ToArray();

            Component target;
            if (targetText != null)
            {
                List<Component> candidates = ActiveComponents(type).Where(c => ShowsText(c.transform, targetText)).ToList();
                // Else a button showing the text, wired to the method on the active component of that type.
                if (candidates.Count == 0) candidates = ActiveComponents(typeof(Button)).Where(c => ShowsText(c.transform, targetText)).ToList();
                if (candidates.Count == 0) return Fail("no active " + type.Name + " showing \"" + targetText + "\"");
                target = candidates.FirstOrDefault(c => TappablePath(c, targetText));
                if (target == null) return Fail(type.Name + " showing \"" + targetText + "\" is not interactable");
                if (!type.IsInstanceOfType(target)) target = ActiveComponents(type).FirstOrDefault();
                if (target == null) return Fail("no active " + type.Name);
            }
            else if (targetName != null)
            {
                target = ActiveComponents(type).FirstOrDefault(c => c.name == targetName);
                if (target == null) return Fail("no active object " + targetName + " with " + type.Name);
            }
            else
            {
                target = ActiveComponents(type).FirstOrDefault();
                if (target == null) return Fail("no active " + type.Name);
            }

            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == call[1]))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                object[] values = new object[ps.Length];
                bool ok = true;
                for (int p = 0; p < ps.Length && ok; p++) ok = TryParse(args[p], ps[p].ParameterType, out values[p]);
                if (!ok) continue;
                object result = null;
                bool returns = m.ReturnType != typeof(void);
                Host.Frame(() => result = m.Invoke(target, values));
                if (returns && !(result is System.Collections.IEnumerator)) Host.Out("=> " + result);
                return true;
            }
            return Fail("no public " + type.Name + "." + call[1] + " taking " + args.Length + " argument(s) like " + string.Join(" ", args));
        }

        static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type cached)) return cached;
            Type found = AppDomain.CurrentDomain.GetAssemblies()
                                  .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                                  .Where(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                                  .OrderBy(t => SceneFiller.IsGameType(t) ? 0 : 1)
                                  .FirstOrDefault();
            typeCache[name] = found;
            return found;
        }

        static IEnumerable<Transform> ActiveTransforms()
        {
            foreach (GameObject root in Host.SceneRoots())
            {
                foreach (Transform t in root.transform.Hierarchy())
                {
                    if (t.gameObject.activeInHierarchy) yield return t;
                }
            }
        }

        static IEnumerable<Component> ActiveComponents(Type type)
        {
            foreach (Transform t in ActiveTransforms())
            {
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled)) yield return c;
                }
            }
        }

        static bool Visible(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.localScale.x == 0 || t.localScale.y == 0) return false;
                if (Math.Abs(t.localPosition.y) >= 1000 || Math.Abs(t.localPosition.x) >= Screen.width) return false;
            }
            return true;
        }

        static IEnumerable<Text> ShownTexts(Transform t)
        {
            return t.Hierarchy().Where(x => x.gameObject.activeInHierarchy && Visible(x))
                    .Select(x => x.gameObject.GetComponentNoAdd(typeof(Text)) as Text)
                    .Where(x => x != null && x.enabled);
        }

        static bool ShowsText(Transform t, string text)
        {
            return ShownTexts(t).Any(x => x.text == text);
        }

        static bool TappablePath(Component c, string text)
        {
            foreach (Text shown in ShownTexts(c.transform).Where(x => x.text == text))
            {
                bool blocked = false;
                for (Transform t = shown.transform; t != null; t = t.parent)
                {
                    if (t.gameObject.GetComponentNoAdd(typeof(Selectable)) is Selectable s && !s.interactable) blocked = true;
                    if (t == c.transform) break;
                }
                if (!blocked) return true;
            }
            return false;
        }

        static bool TryParse(string arg, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) value = arg;
                else if (type == typeof(int)) value = int.Parse(arg, CultureInfo.InvariantCulture);
                else if (type == typeof(float)) value = float.Parse(arg, CultureInfo.InvariantCulture);
                else if (type == typeof(bool)) value = bool.Parse(arg);
                else if (type == typeof(char)) value = arg.Length == 1 ? arg[0] : throw new FormatException();
                else if (type.IsEnum) value = Enum.Parse(type, arg, true);
                else if (type == typeof(GameObject)) value = FindObject(arg);
                else if (typeof(Component).IsAssignableFrom(type)) value = FindObject(arg)?.GetComponentNoAdd(type);
                else return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            return value != null;
        }

        static GameObject FindObject(string name)
        {
            return ActiveTransforms().FirstOrDefault(t => t.name == name)?.gameObject;
        }

        /// <summary>Prints the scene's name and every object on screen with what it shows.</summary>
        public static void Show()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("== ").Append(Host.activeScene?.name).Append(" ==");
            foreach (GameObject root in Host.SceneRoots())
            {
                ShowObject(root.transform, "", sb);
            }
            Host.Out(sb.ToString());
        }

        static void ShowObject(Transform t, string parentPath, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf || t.destroyed) return;
            if (t.localScale.x == 0 || t.localScale.y == 0) return;
            if (Math.Abs(t.localPosition.y) >= 1000 || Math.Abs(t.localPosition.x) >= Screen.width) return;
            string path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
            sb.Append('\n').Append(path).Append(Describe(t.gameObject));
            foreach (Transform child in t.children.ToList()) ShowObject(child, path, sb);
        }

        static string Describe(GameObject go)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Component c in go.components)
            {
                switch (c)
                {
                    case Text text when text.enabled:
                        sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                        if (text.color != Color.white && text.color != Color.black) sb.Append(' ').Append(ColorName(text.color));
                        break;
                    case InputField input:
                        sb.Append(" [input \"").Append(input.text).Append("\"]");
                        break;
                    case Toggle toggle:
                        sb.Append(toggle.isOn ? " [on]" : " [off]");
                        break;
                    case Image image when image.enabled:
                        if (image.fillAmount < 1f) sb.Append(" [fill ").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
                        if (image.color != Color.white) sb.Append(' ').Append(ColorName(image.color));
                        if (image.sprite != null && image.sprite.name.Length > 0) sb.Append(" <").Append(image.sprite.name).Append('>');
                        break;
                    case Selectable s when !s.interactable:
                        sb.Append(" [not interactable]");
                        break;
                    case Spine.Unity.SkeletonRenderer r when r.skeleton != null:
                        sb.Append(" {").Append(r.skeleton).Append('}');
                        break;
                }
            }
            return sb.ToString();
        }

        static string ColorName(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3}", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255),
                                 (int)Math.Round(c.b * 255), c.a < 1f ? string.Format(CultureInfo.InvariantCulture, "@{0:0.##}", c.a) : "");
        }
    }
}
