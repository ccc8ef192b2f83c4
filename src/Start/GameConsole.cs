/*
 * Drives the game from text commands. Execute handles wait, mouse and screen itself and sends
 * anything else to Click. Click resolves Type[i].Method to the i-th active component of that type,
 * converts the arguments by parameter type, and refuses the call when every button wired to it is
 * non-interactable; otherwise it presses, calls the method and advances one frame. Screen lists
 * active texts and buttons, printing button targets in the same form Click accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 控制台：标准输入代替鼠标，标准输出代替屏幕
/// 命令：Type.Method 参数 / Type[i].Method 参数（点击）、mouse X Y、wait 秒数、screen
/// </summary>
public class GameConsole
{
    /// <summary>
    /// Keyed by simple type name and shared by all instances. The game assembly is scanned first,
    /// so a UnityEngine type with the same name replaces the game's entry.
    /// </summary>
    private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

    private readonly TextWriter output;

    public GameConsole(TextWriter output)
    {
        this.output = output;
        // Only the first instance fills the table.
        if (componentTypes.Count == 0)
        {
            foreach (var assembly in new[] { typeof(GameManager).Assembly, typeof(Component).Assembly })
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.IsPublic && typeof(Component).IsAssignableFrom(type))
                    {
                        componentTypes[type.Name] = type;
                    }
                }
            }
        }
    }

    public void Execute(string line)
    {
        // Runs of spaces collapse, so "mouse  10 20" splits into three words.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # do nothing.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                break;
            case "screen":
                output.Write(Screen());
                break;
            default:
                Click(words[0], words.Skip(1).ToArray());
                break;
        }
    }

    // 场景中按钮的点击：调用第i个激活对象上的方法，然后运行一帧
    private void Click(string command, string[] args)
    {
        // The last dot separates type from method. A line with no dot or a leading dot gives dot
        // <= 0 and is rejected.
        int dot = command.LastIndexOf('.');
        if (dot <= 0)
        {
            output.WriteLine("未知命令：" + command);
            return;
        }
        string typeName = command.Substring(0, dot);
        string methodName = command.Substring(dot + 1);
        int index = 0;
        int bracket = typeName.IndexOf('[');
        if (bracket > 0)
        {
            // For "Foo[2]", bracket is 3 and Substring(4, 1) yields "2". Without brackets the
            // index stays 0, the first active match.
            index = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2));
            typeName = typeName.Substring(0, bracket);
        }
        if (!componentTypes.TryGetValue(typeName, out Type type))
        {
            output.WriteLine("未知组件：" + typeName);
            return;
        }
        List<Component> targets = Player.FindActive(type);
        if (index >= targets.Count)
        {
            output.WriteLine($"没有第{index}个激活的{typeName}");
            return;
        }
        Component target = targets[index];
        // PointerEventData parameters are not counted, so a handler taking only PointerEventData
        // matches a command with no arguments. Among overloads, the first one with a matching
        // count wins.
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m =>
            m.Name == methodName && m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == args.Length);
        if (method == null)
        {
            output.WriteLine($"{typeName}没有方法{methodName}({args.Length}个参数)");
            return;
        }
        // This runs before any argument is parsed, so a refused call never converts its arguments.
        if (IsRefused(target, methodName))
        {
            output.WriteLine("按钮不可点击：" + command);
            return;
        }
        int next = 0;
        // next advances only over non-pointer parameters, so the command's words fill the
        // remaining parameters in order.
        object[] values = method.GetParameters().Select(p => Convert(p.ParameterType, p.ParameterType == typeof(PointerEventData) ? null : args[next++])).ToArray();
        Player.PressMouse();
        object result = Player.Call(target, method, values);
        if (method.ReturnType != typeof(void))
        {
            // Only methods with a return value print anything.
            output.WriteLine(result);
        }
        Player.Frame();
    }

    private static object Convert(Type type, string arg)
    {
        if (type == typeof(PointerEventData))
        {
            // Pointer parameters receive a fresh event with no event system.
            return new PointerEventData(null);
        }
        if (type == typeof(int))
        {
            return int.Parse(arg, CultureInfo.InvariantCulture);
        }
        if (type == typeof(float))
        {
            return float.Parse(arg, CultureInfo.InvariantCulture);
        }
        if (type == typeof(bool))
        {
            return bool.Parse(arg);
        }
        // Any other parameter type receives the raw word as a string.
        return arg;
    }

    // 连着该方法的按钮都不可点击时拒绝（没有激活的按钮时照常调用）
    private static bool IsRefused(Component target, string methodName)
    {
        // Example: with two wired active buttons, one non-interactable and one interactable, the
        // method returns false at the interactable one. If both are non-interactable, wired ends
        // true and the call is refused.
        bool wired = false;
        foreach (Button button in Player.FindActive(typeof(Button)))
        {
            if (!Calls(button, target, methodName))
            {
                continue;
            }
            if (button.interactable)
            {
                return false;
            }
            wired = true;
        }
        return wired;
    }

    private static bool Calls(Button button, Component target, string methodName)
    {
        // Only persistent listeners are compared, so listeners added at runtime with AddListener
        // are not seen.
        for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++)
        {
            if (button.onClick.GetPersistentTarget(i) == target && button.onClick.GetPersistentMethodName(i) == methodName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 屏幕内容：每个激活的文字（路径与内容）和按钮（路径、点击命令、是否可点击）
    /// </summary>
    public static string Screen()
    {
        var builder = new StringBuilder();
        foreach (var gameObject in Player.SceneObjects())
        {
            if (!gameObject.activeInHierarchy)
            {
                continue;
            }
            Text text = gameObject.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0)
            {
                // Newlines are escaped so each entry stays on one output line.
                builder.Append("文字 ").Append(Path(gameObject)).Append("：").Append(text.text.Replace("\n", "\\n")).Append('\n');
            }
            Button button = gameObject.GetComponent<Button>();
            if (button != null)
            {
                builder.Append("按钮 ").Append(Path(gameObject));
                for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++)
                {
                    var target = (Component)button.onClick.GetPersistentTarget(i);
                    int index = Player.FindActive(target.GetType()).IndexOf(target);
                    // Index 0 is omitted to match Click's default, so a printed target can be
                    // typed back as a command.
                    builder.Append(" [").Append(target.GetType().Name).Append(index > 0 ? $"[{index}]" : "").Append('.').Append(button.onClick.GetPersistentMethodName(i)).Append(']');
                }
                builder.Append(button.interactable ? " 可点击" : " 不可点击").Append('\n');
            }
        }
        return builder.ToString();
    }

    private static string Path(GameObject gameObject)
    {
        string path = gameObject.name;
        // Walks up to the root and prefixes each parent's name, giving paths such as
        // Canvas/GameUI/nextDayButton.
        for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }
}
