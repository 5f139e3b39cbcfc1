/*
 * The stand-in engine's device and screen: it reads one command a line, holds keys, axes and the
 * mouse for a number of frames, clicks buttons, types into fields, calls methods as UI events do,
 * and prints what the screen shows. Not an engine API.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Runner
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>Shows the first scene, runs every input line, and shows the screen at the end.</summary>
        public static void Run(string firstScene, TextReader input, TextWriter output)
        {
            EngineHost.SceneActivated += name => output.WriteLine("scene: " + name);
            EngineHost.LoadFirstScene(firstScene);
            string line;
            while ((line = input.ReadLine()) != null) Execute(line, output);
            Show(output);
        }

        public static void Execute(string line, TextWriter output)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            try
            {
                if (!Command(words, output)) output.WriteLine("can't read: " + line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is IndexOutOfRangeException)
            {
                output.WriteLine("can't read: " + line);
            }
        }

        static bool Command(string[] words, TextWriter output)
        {
            if (int.TryParse(words[0], out int frames))
            {
                foreach (string word in words.Skip(1))
                {
                    string[] axis = word.Split('=');
                    if (axis.Length == 2) Input.axes[axis[0]] = float.Parse(axis[1], Invariant);
                    else Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), word));
                }
                EngineHost.Frames(frames);
                Input.Release();
                return true;
            }
            if (words[0] == "show") { Show(output); return true; }
            if (words[0] == "mouse" && words.Length >= 4)
            {
                Input.mouseButton = int.Parse(words[1]);
                Input.mousePosition = new Vector3(float.Parse(words[2], Invariant), float.Parse(words[3], Invariant), 0);
                EngineHost.Frames(words.Length > 4 ? int.Parse(words[4]) : 1);
                Input.mouseButton = -1;
                return true;
            }
            if (words.Length < 2 || !new[] { "click", "type", "call" }.Contains(words[0])) return false;
            GameObject target = GameObject.Find(words[1]);
            if (target == null) { output.WriteLine("no active object " + words[1]); return true; }
            switch (words[0])
            {
                case "click":
                    Button button = target.GetComponent<Button>();
                    if (button == null || !button.interactable) output.WriteLine("no clickable button on " + words[1]);
                    else Event(button.onClick.Invoke, "click " + words[1]);
                    return true;
                case "type":
                    string text = string.Join(" ", words.Skip(2));
                    if (target.GetComponent<InputField>() is InputField field) field.text = text;
                    else if (target.GetComponent<Dropdown>() is Dropdown dropdown && dropdown.options.FindIndex(o => o.text == text) is int index && index >= 0) dropdown.value = index;
                    else return false;
                    return true;
                case "call":
                    return words.Length > 2 && Call(target, words[2], words.Skip(3).ToArray(), output);
            }
            return false;
        }

        static bool Call(GameObject target, string methodName, string[] args, TextWriter output)
        {
            foreach (Component c in target.components)
            {
                MethodInfo method = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
                if (method == null) continue;
                object[] values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                    ? Enum.Parse(p.ParameterType, args[i])
                    : Convert.ChangeType(args[i], p.ParameterType, Invariant)).ToArray();
                Event(() =>
                {
                    object result = method.Invoke(c, values);
                    if (method.ReturnType != typeof(void)) output.WriteLine(methodName + ": " + Convert.ToString(result, Invariant));
                }, "call " + methodName);
                return true;
            }
            return false;
        }

        /// <summary>Runs a UI event; a script's exception is logged and play goes on.</summary>
        static void Event(Action action, string where)
        {
            try { action(); }
            catch (Exception e) { EngineHost.Log(e is TargetInvocationException ? e.InnerException : e, where); }
        }

        /// <summary>Active, and not inside a panel scaled to nothing.</summary>
        static bool Visible(GameObject g)
        {
            for (Transform t = g.transform; t != null; t = t.parent) if (t.localScale.x == 0) return false;
            return g.activeInHierarchy;
        }

        /// <summary>Prints the scene, the selection, and every active text, slider and button.</summary>
        public static void Show(TextWriter output)
        {
            output.WriteLine("scene: " + SceneManagement.SceneManager.GetActiveScene().name);
            GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            output.WriteLine("selected: " + (selected == null ? "none" : selected.name));
            foreach (GameObject g in EngineHost.objects.Where(g => g.transform.parent == null).ToList().SelectMany(g => g.Tree()).Where(Visible))
            {
                foreach (Component c in g.components)
                {
                    if (c is Text t) output.WriteLine("text " + g.name + ": " + t.text);
                    else if (c is Slider s) output.WriteLine("slider " + g.name + ": " + s.value.ToString(Invariant));
                    else if (c is Button b) output.WriteLine("button " + g.name + ": " + (b.interactable ? "on" : "off"));
                }
            }
        }
    }
}
