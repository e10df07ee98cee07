// Stand-in for the Unity player: starts the game as the engine does, runs its frames and turns the
// commands read on stdin into taps, clicks and waiting time. After each command it prints the open
// windows, topmost last, with the texts that their active Text components show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene("ApplicationScene");
        EngineHost.Frame();
        PrintWindows();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Execute(line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + (e.InnerException ?? e).Message);
            }
            PrintWindows();
        }
    }

    private static void Execute(string[] words)
    {
        string arg = words.Length > 1 ? words[1].Trim() : null;
        switch (words[0])
        {
            case "wait":
                EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "tap":
                Tap(arg);
                EngineHost.Frame();
                break;
            case "click":
                Click(arg);
                EngineHost.Frame();
                break;
            default:
                Console.WriteLine("! unknown command: " + words[0] + " (wait S, tap Handler [arg], click Name)");
                break;
        }
    }

    /// <summary>
    /// Open windows under the UIManager's window root, bottom first.
    /// </summary>
    public static List<GameObject> OpenWindows()
    {
        List<GameObject> windows = new List<GameObject>();
        if (UIManager.Instance == null)
        {
            return windows;
        }
        Transform root = UIManager.Instance.m_RootWindow;
        for (int i = 0; i < root.childCount; i++)
        {
            if (root.GetChild(i).gameObject.activeSelf)
            {
                windows.Add(root.GetChild(i).gameObject);
            }
        }
        return windows;
    }

    /// <summary>
    /// "tap Handler[#N] [arg]": the public handler on the topmost window that has it, on the window
    /// itself or on the N-th item inside it (1 when no N is given).
    /// </summary>
    private static void Tap(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            throw new ArgumentException("tap needs a handler name");
        }
        string[] parts = text.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string handler = parts[0];
        string value = parts.Length > 1 ? parts[1] : null;
        int number = 1;
        int hash = handler.IndexOf('#');
        if (hash >= 0)
        {
            number = int.Parse(handler.Substring(hash + 1), CultureInfo.InvariantCulture);
            handler = handler.Substring(0, hash);
        }

        List<GameObject> windows = OpenWindows();
        for (int w = windows.Count - 1; w >= 0; w--)
        {
            List<MonoBehaviour> owners = windows[w].GetComponentsInChildren<MonoBehaviour>()
                .Where(x => x.enabled && FindHandler(x, handler) != null).ToList();
            if (owners.Count == 0)
            {
                continue;
            }
            if (number > owners.Count)
            {
                throw new ArgumentException(windows[w].name + " has " + owners.Count + " items with " + handler);
            }
            MonoBehaviour owner = owners[number - 1];
            MethodInfo method = FindHandler(owner, handler);
            method.Invoke(owner, Arguments(method, value));
            return;
        }
        throw new ArgumentException("no open window has " + handler);
    }

    private static MethodInfo FindHandler(MonoBehaviour owner, string name)
    {
        return owner.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == name);
    }

    private static object[] Arguments(MethodInfo method, string value)
    {
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            if (i == 0 && value != null)
            {
                args[i] = Convert.ChangeType(value, parameters[i].ParameterType, CultureInfo.InvariantCulture);
            }
            else if (parameters[i].HasDefaultValue)
            {
                args[i] = parameters[i].DefaultValue;
            }
            else
            {
                throw new ArgumentException(method.Name + " needs a " + parameters[i].ParameterType.Name);
            }
        }
        return args;
    }

    /// <summary>
    /// "click Name": a pointer click on the object of that name (a pin, a window's toggle), as a tap
    /// on the screen: the first click handler on it or up its parents takes it.
    /// </summary>
    private static void Click(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null)
        {
            throw new ArgumentException("no object named " + name);
        }
        IPointerClickHandler handler = target.transform.GetComponentInParent<IPointerClickHandler>();
        if (handler != null)
        {
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }

    public static void PrintWindows()
    {
        foreach (GameObject window in OpenWindows())
        {
            IEnumerable<string> texts = window.GetComponentsInChildren<Text>()
                .Where(x => x.enabled && !string.IsNullOrEmpty(x.text))
                .Select(x => "\"" + x.text.Replace("\n", " ") + "\"");
            Console.WriteLine("  [" + window.name + "] " + string.Join(" ", texts));
        }
    }
}
