// The typed commands of the start (README lists them): a handler call as a scene's button would make
// it, pointer and key input, the game server's part, time, and a print of what the UI shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using KBEngine;
using GameObject = UnityEngine.GameObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Carries out one command line; false for quit. A command that can't be carried out says why.</summary>
    public static bool Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return true;
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    if (words.Length < 2)
                        throw new ArgumentException("usage: wait <seconds>");
                    Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "call":
                    Call(words);
                    Engine.Frame();
                    break;
                case "click":
                    GameObject tapped = Shown(rest);
                    EventSystem.Press(tapped);
                    Engine.Frame(); // a tap lasts a frame
                    EventSystem.Release(tapped);
                    Engine.Frame();
                    break;
                case "input":
                    Enter(rest);
                    Engine.Frame();
                    break;
                case "press":
                    EventSystem.Press(Shown(rest));
                    Engine.Frame();
                    break;
                case "release":
                    EventSystem.Release(Shown(rest));
                    Engine.Frame();
                    break;
                case "scroll":
                    Scroll(rest);
                    Engine.Frame();
                    break;
                case "key":
                    if (words.Length < 2)
                        throw new ArgumentException("usage: key <KeyCode>");
                    Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Engine.Frame();
                    break;
                case "server":
                    GameServer.Command(rest);
                    Engine.Frame();
                    break;
                case "show":
                    Console.Write(Show(rest));
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Console.WriteLine("error: " + words[0] + ": " + e.Message);
        }
        return true;
    }

    /// <summary>The live object at a path of names from a root ("Main Camera/A_MainCity"); null when there is none.</summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Trim('/').Split('/');
        foreach (GameObject root in Engine.Roots())
        {
            if (root.name != names[0])
                continue;
            Transform t = root.transform;
            for (int i = 1; i < names.Length && t != null; i++)
                t = Child(t, names[i]);
            if (t != null)
                return t.gameObject;
        }
        return null;
    }

    // A step "name#n" is the n-th child of that name (from 1), as a map's rooms share one name.
    static Transform Child(Transform parent, string name)
    {
        int hash = name.LastIndexOf('#'), n;
        if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out n))
            n = 1;
        else
            name = name.Substring(0, hash);
        foreach (Transform child in parent)
            if (child.name == name && --n == 0)
                return child;
        return null;
    }

    static GameObject Need(string path)
    {
        GameObject go = Find(path);
        if (go == null)
            throw new ArgumentException("no object " + path);
        return go;
    }

    // An object the pointer can reach: there and shown.
    static GameObject Shown(string path)
    {
        GameObject go = Need(path);
        if (!go.activeInHierarchy)
            throw new ArgumentException("not shown: " + path);
        return go;
    }

    // scroll <path> <pixels>: the user drags the list at the path by that much; positive moves down the list.
    static void Scroll(string rest)
    {
        int cut = rest.LastIndexOf(' ');
        float pixels;
        if (cut < 0 || !float.TryParse(rest.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out pixels))
            throw new ArgumentException("usage: scroll <path> <pixels>");
        string path = rest.Substring(0, cut);
        ScrollRect list = Own<ScrollRect>(Shown(path));
        if (list == null)
            throw new ArgumentException(path + ": no ScrollRect");
        PointerEventData drag = new PointerEventData(EventSystem.current);
        drag.delta = new Vector2(0, pixels);
        list.OnDrag(drag);
    }

    // input <path> <value>: the user enters the value into the control at the path: text (spaces kept)
    // into an InputField, which then ends its edit; a number into a Slider; on/off into a Toggle. With
    // no value the user empties the control: "".
    static void Enter(string rest)
    {
        GameObject go = null;
        string value = "";
        for (int cut = rest.IndexOf(' '); cut > 0 && go == null; cut = rest.IndexOf(' ', cut + 1))
        {
            go = Find(rest.Substring(0, cut));
            value = rest.Substring(cut + 1);
        }
        if (go == null)
        {
            go = Find(rest);
            value = "";
        }
        if (go == null)
            throw new ArgumentException("usage: input <path> <value>");
        InputField field = Own<InputField>(go);
        Slider slider = Own<Slider>(go);
        Toggle toggle = Own<Toggle>(go);
        if (field != null)
        {
            field.text = value;
            field.onEndEdit.Invoke(field.text);
        }
        else if (slider != null)
            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (toggle != null)
            toggle.isOn = value == "on";
        else
            throw new ArgumentException(rest + ": no InputField, Slider or Toggle");
    }

    // The component on the object itself, without adding one.
    static T Own<T>(GameObject go) where T : Component
    {
        foreach (T c in go.GetComponentsInChildren<T>(true))
            if (c.gameObject == go)
                return c;
        return null;
    }

    // call <Component> <method> [args]: on the live component of that type, active ones first.
    static void Call(string[] words)
    {
        if (words.Length < 3)
            throw new ArgumentException("usage: call <Component> <method> [args]");
        Component target = null;
        foreach (GameObject root in Engine.Roots())
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
                if (c.GetType().Name == words[1] && (target == null || (!target.gameObject.activeInHierarchy && c.gameObject.activeInHierarchy)))
                    target = c;
        if (target == null)
            throw new ArgumentException("no live " + words[1]);
        int given = words.Length - 3;
        foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (m.Name != words[2] || given > ps.Length || (given < ps.Length && !ps[given].IsOptional))
                continue;
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = i < given ? Convert(words[3 + i], ps[i].ParameterType) : ps[i].DefaultValue;
            object result = m.Invoke(target, args);
            if (result is System.Collections.IEnumerator)
                ((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)result);
            return;
        }
        throw new ArgumentException(words[1] + " has no method " + words[2] + " taking " + given + " arguments");
    }

    static object Convert(string word, Type type)
    {
        if (type == typeof(string))
            return word;
        if (type.IsEnum)
            return Enum.Parse(type, word, true);
        if (type == typeof(bool))
            return word == "1" || word.Equals("true", StringComparison.OrdinalIgnoreCase);
        return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The active objects under the path (all roots when empty), indented, with the text each shows.</summary>
    public static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        if (path.Length > 0)
            Print(Need(path).transform, 0, sb);
        else
            foreach (GameObject root in Engine.Roots())
                Print(root.transform, 0, sb);
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf)
            return;
        sb.Append(' ', depth * 2).Append(t.name);
        string text = Shown(t.gameObject);
        if (text != null)
            sb.Append(": ").Append(text.Replace("\n", " "));
        sb.Append('\n');
        foreach (Transform child in t)
            Print(child, depth + 1, sb);
    }

    // The text on the object itself (not on its children), without adding a component.
    static string Shown(GameObject go)
    {
        Text text = Own<Text>(go);
        if (text != null && !string.IsNullOrEmpty(text.text))
            return text.text;
        TextMesh mesh = Own<TextMesh>(go);
        if (mesh != null && !string.IsNullOrEmpty(mesh.text))
            return mesh.text;
        InputField field = Own<InputField>(go);
        if (field != null && !string.IsNullOrEmpty(field.text))
            return field.text;
        return null;
    }
}
