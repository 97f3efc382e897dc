// The host's typed commands: the touches, button calls and time a player gives the game.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class HostConsole
{
    public const string Help = "commands: wait SECONDS | press | release | call Component[#n].Method [args] | click Component[#n] [linkId] | show | prefs | quit";

    readonly TextWriter output;

    public HostConsole(TextWriter output)
    {
        this.output = output;
    }

    // Runs one command line; false once the session should end.
    public bool Execute(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "press":
                Input.SetMouseButton(true);
                break;
            case "release":
                Input.SetMouseButton(false);
                break;
            case "call":
                Call(words[1], words.Skip(2).ToArray());
                break;
            case "click":
                Click(words[1], words.Length > 2 ? words[2] : null);
                break;
            case "show":
                Show();
                break;
            case "prefs":
                output.WriteLine(PlayerPrefs.Dump());
                break;
            case "quit":
                return false;
            default:
                output.WriteLine(Help);
                break;
        }
        return true;
    }

    // "Name#n": the n-th (from 1) active component whose type is named Name.
    public static Component Find(string reference)
    {
        var parts = reference.Split('#');
        int index = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        var found = UnityEngine.Object.FindObjectsOfType<Component>().Where(c => c.GetType().Name == parts[0]).ToArray();
        if (found.Length < index)
        {
            throw new ArgumentException($"no active {reference} ({found.Length} found)");
        }
        return found[index - 1];
    }

    void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        var component = Find(target.Substring(0, dot));
        var name = target.Substring(dot + 1);
        var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .First(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
        var parameters = method.GetParameters();
        var values = parameters.Select((p, i) => i < args.Length ? ConvertArg(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(component, values);
    }

    static object ConvertArg(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(string)) return text;
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // A pointer click on the object's click handlers; with a link id, on that link of its text.
    void Click(string target, string linkId)
    {
        var component = Find(target);
        if (linkId != null)
        {
            var text = component.GetComponent<TMP_Text>();
            var link = text.textInfo.linkInfo.First(l => l.GetLinkID() == linkId);
            Input.mousePosition = new Vector3(link.linkTextfirstCharacterIndex + 0.5f, 0, 0);
        }
        var data = new PointerEventData(null) { position = Input.mousePosition };
        foreach (var handler in component.GetComponents<Component>().OfType<IPointerClickHandler>())
        {
            handler.OnPointerClick(data);
        }
    }

    void Show()
    {
        foreach (var popup in UnityEngine.Object.FindObjectsOfType<GarnoNo.Popup.PopupBase>())
        {
            output.WriteLine($"popup: {popup.GetType().Name}");
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            if (text.enabled && !string.IsNullOrWhiteSpace(text.text))
            {
                output.WriteLine($"{text.gameObject.name}: {text.text.Replace("\n", " | ")}");
            }
        }
    }
}
