// The host's part (Unity's player): loads a prefab from Resources (Boot, or the name given), runs
// frames and takes typed commands, printing the open screen, popups and overlays after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Soomla.Traceback;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's commands, one line each, as typed at the prompt.
/// </summary>
public static class Host
{
    /// <summary>
    /// Instantiates the start prefab and runs the first frames.
    /// </summary>
    public static bool Boot(string prefab)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        GameObject boot = Resources.Load<GameObject>(prefab);
        if (boot == null)
        {
            Console.Error.WriteLine("No prefab " + prefab);
            return false;
        }
        UnityEngine.Object.Instantiate(boot);
        EngineLoop.Run(3);
        Show();
        return true;
    }

    /// <summary>
    /// Runs one command line, then a couple of frames, then prints the open views; false for quit.
    /// </summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        Console.WriteLine("> " + line.Trim());
        try
        {
            if (!Run(words, line))
            {
                return false;
            }
        }
        catch (Exception e)
        {
            // As the player does, a fault in a handler is logged and the game goes on.
            Debug.LogException(e is TargetInvocationException invocation ? invocation.InnerException : e);
        }
        EngineLoop.Run(2);
        Show();
        return true;
    }

    static bool Run(string[] words, string line)
    {
        switch (words[0])
        {
            case "quit":
                return false;
            case "tap":
                Tap(Rest(line));
                break;
            case "type":
                TypeText(words[1], words.Length > 2 ? words[2] : "");
                break;
            case "wait":
                EngineLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "drag":
                EngineLoop.Drag(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                break;
            case "call":
                Call(words[1], words[2]);
                break;
            case "focus":
                EngineLoop.SendApplicationFocus(words[1] == "on");
                break;
            case "integrations":
                foreach (NativeTracebackIntegration integration in Integrations())
                {
                    Console.WriteLine(integration.GetIntegrationDisplayName() + " (" + integration.GetIntegrationName() + ") " + integration.GetIntegrationVersion()
                        + "; iOS class '" + integration.GetiOSClassName() + "', Android class '" + integration.GetAndroidClassName()
                        + "'; dependencies: " + string.Join(", ", integration.GetDependencies()));
                }
                break;
            case "show":
                break;
            default:
                Console.WriteLine("Unknown command " + words[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// Every integration in the game's assembly, made through its private constructor as Soomla does.
    /// </summary>
    public static NativeTracebackIntegration[] Integrations()
    {
        return typeof(BootLoader).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(NativeTracebackIntegration)) && !t.IsAbstract)
            .Select(t => (NativeTracebackIntegration)Activator.CreateInstance(t, true)).ToArray();
    }

    static string Rest(string line)
    {
        return line.Trim().Split(' ', 2)[1];
    }

    /// <summary>
    /// Popups first, then the screen, its overlays and the rest of the scene: the first active object
    /// with that name (or path) wins.
    /// </summary>
    static GameObject Find(string name)
    {
        // "Name#3" is the third active object of that name, as show lists list items.
        string[] parts = name.Split('#');
        Transform match = FindAll(parts[0]).Skip(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0).FirstOrDefault();
        if (match == null)
        {
            Console.WriteLine("Nothing active is called " + name);
        }
        return match?.gameObject;
    }

    static List<Transform> FindAll(string name)
    {
        List<Transform> found = new List<Transform>();
        foreach (GameObject root in Screens().Select(s => s.Item2.gameObject).Concat(EngineLoop.RootObjects()))
        {
            if (root.name == name)
            {
                found.Add(root.transform);
            }
            FindIn(root.transform, name, found);
        }
        return found.Distinct().ToList();
    }

    static void FindIn(Transform parent, string name, List<Transform> found)
    {
        Transform path = name.Contains('/') ? parent.Find(name) : null;
        if (path != null && Shown(path))
        {
            found.Add(path);
        }
        foreach (Transform child in parent)
        {
            if (Shown(child))
            {
                if (child.name == name)
                {
                    found.Add(child);
                }
                FindIn(child, name, found);
            }
        }
    }

    /// <summary>
    /// Active, and not in a panel its animator toggle has hidden (on the device it is off screen).
    /// </summary>
    static bool Shown(Transform t)
    {
        for (Transform p = t; p != null; p = p.parent)
        {
            UIAnimatorToggle toggle = p.GetComponent<UIAnimatorToggle>();
            if (toggle != null && !toggle.IsVisible)
            {
                return false;
            }
        }
        return t.gameObject.activeInHierarchy;
    }

    static void Tap(string name)
    {
        GameObject go = Find(name);
        // A button made at run time under a named holder is tapped through its holder's name.
        IPointerClickHandler handler = go?.GetComponentsInChildren<IPointerClickHandler>().FirstOrDefault(h => ((Behaviour)h).isActiveAndEnabled);
        if (handler == null)
        {
            if (go != null)
            {
                Console.WriteLine(name + " has nothing to tap");
            }
            return;
        }
        handler.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>
    /// Types into the input field so named, ending the edit; or drags the slider so named to the
    /// value and lets go.
    /// </summary>
    static void TypeText(string name, string text)
    {
        GameObject go = Find(name);
        Slider slider = go?.GetComponent<Slider>();
        if (slider != null)
        {
            slider.value = float.Parse(text, CultureInfo.InvariantCulture);
            foreach (IPointerUpHandler handler in go.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(new PointerEventData(EventSystem.current));
            }
            return;
        }
        InputField field = go?.GetComponent<InputField>();
        if (field == null)
        {
            Console.WriteLine(name + " is no input field or slider");
            return;
        }
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    static void Call(string name, string method)
    {
        GameObject go = Find(name);
        foreach (Component c in go?.GetComponents<Component>() ?? new Component[0])
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (m != null)
            {
                object result = m.Invoke(c, null);
                if (m.ReturnType != typeof(void))
                {
                    Console.WriteLine(method + " returned " + result);
                }
                return;
            }
            // A public field, as the inspector shows it (results an editor tool writes there).
            FieldInfo f = c.GetType().GetField(method, BindingFlags.Instance | BindingFlags.Public);
            if (f != null)
            {
                Describe(method, f.GetValue(c), "");
                return;
            }
        }
        Console.WriteLine(name + " has no method " + method);
    }

    static void Describe(string label, object value, string indent)
    {
        Type type = value?.GetType();
        if (type == null || type.IsPrimitive || type.IsEnum || value is string)
        {
            Console.WriteLine(indent + label + ": " + value);
            return;
        }
        Console.WriteLine(indent + label + ":");
        foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Describe(f.Name, f.GetValue(value), indent + "  ");
        }
    }

    /// <summary>
    /// The open popups (top first), the screen and the overlays, as (kind, screen) pairs.
    /// </summary>
    static IEnumerable<(string, ZalnoviaScreenBase)> Screens()
    {
        if (ZalnoviaScreenManager.Instance == null)
        {
            yield break;
        }
        foreach (ZalnoviaScreenBase popup in ZalnoviaScreenManager.OpenPopups.Reverse())
        {
            yield return ("Popup", popup);
        }
        if (ZalnoviaScreenManager.CurrentScreen != null)
        {
            yield return ("Screen", ZalnoviaScreenManager.CurrentScreen);
        }
        foreach (ZalnoviaScreenBase overlay in ZalnoviaScreenManager.OpenOverlays)
        {
            yield return ("Overlay", overlay);
        }
    }

    public static void Show()
    {
        foreach ((string kind, ZalnoviaScreenBase screen) in Screens())
        {
            Console.WriteLine(kind + ": " + screen.name.Replace("(Clone)", ""));
            Print(screen.transform, "  ");
        }
    }

    /// <summary>
    /// The visible texts, the buttons and toggles that can be tapped and the sliders with their values.
    /// </summary>
    static void Print(Transform t, string indent)
    {
        foreach (Transform child in t)
        {
            if (!Shown(child))
            {
                continue;
            }
            Text text = child.GetComponent<Text>();
            TMPro.TMP_Text tmp = child.GetComponent<TMPro.TMP_Text>();
            string content = text != null && text.enabled ? text.text : tmp != null && tmp.enabled ? tmp.text : null;
            Selectable tappable = child.GetComponent<Selectable>();
            if (!string.IsNullOrEmpty(content))
            {
                Console.WriteLine(indent + child.name + ": " + content.Replace("\n", " | "));
            }
            if (tappable != null && (tappable is Button || tappable is Toggle || tappable is Slider))
            {
                string state = tappable is Toggle toggle ? (toggle.isOn ? " on" : " off")
                    : tappable is Slider slider ? " " + slider.value.ToString("0.00") : "";
                // Copies made at run time go by their holder's name, or by their number among their namesakes.
                string label = !child.name.EndsWith("(Clone)") ? child.name
                    : t.childCount == 1 ? t.name : child.name + "#" + (FindAll(child.name).IndexOf(child) + 1);
                Console.WriteLine(indent + "[" + label + "]" + state + (tappable.interactable ? "" : " (disabled)"));
            }
            Print(child, indent);
        }
    }
}

static class Program
{
    static int Main(string[] args)
    {
        if (!Host.Boot(args.Length > 0 ? args[0] : "Boot"))
        {
            return 1;
        }
        string line;
        while ((line = Console.ReadLine()) != null && Host.Execute(line))
        {
        }
        return 0;
    }
}
