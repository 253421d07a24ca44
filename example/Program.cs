// The start: plays Unity's part (player loop, scenes) and the views' part (bindings, list views,
// taps, message box buttons) around the game's own scripts. Commands come one a line from
// standard input; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Gravity.ColorRoad;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
    /// <summary>
    /// Views made by the view command, keyed by the target path they were bound to, so show can
    /// print one again after later commands; binding the same target again replaces its entry.
    /// </summary>
    static readonly Dictionary<string, ICollectionView> views = new Dictionary<string, ICollectionView>();
    /// <summary>
    /// Set by the quit command or by Application.quitting; Main's loop checks it before reading
    /// each next line.
    /// </summary>
    static bool quit;

    /// <summary>
    /// Options come in name-value pairs before the game boots: an odd last argument has no value
    /// and is skipped, an unknown name returns exit code 2, and a non-numeric seed, gold or exp
    /// throws before any command runs. For example, --seed 7 --gold 500 seeds the random state with
    /// 7 and starts the record with 500 gold.
    /// </summary>
    static int Main(string[] args)
    {
        var record = new PlayerRecord();
        int seed = 1;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--seed": seed = int.Parse(args[i + 1]); break;
                case "--gold": record.gold = int.Parse(args[i + 1]); break;
                case "--exp": record.exp = int.Parse(args[i + 1]); break;
                case "--name": record.name = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        UnityEngine.Random.InitState(seed);
        Application.quitting += () => quit = true;
        Scenes.Boot(record);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without echo; every other line is
            // echoed with a > prefix, so the output shows which command printed what.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                // At most three words: the third keeps the rest of the line with its spaces, so
                // view A.Items B.View gives words[2] = B.View, and active can name several
                // objects. A failing command prints its error and the loop goes on; an inner
                // exception's message is shown in place of its wrapper's.
                Run(line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // Exit code 1 when Host.exceptions holds anything after input ends, 0 otherwise.
        return Host.exceptions.Count == 0 ? 0 : 1;
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "step":
                Host.Step(words.Length > 1 ? int.Parse(words[1]) : 1);
                break;
            case "seconds":
                // Seconds become a frame count: with a frame time of 0.02, seconds 1.5 runs 75
                // steps; the number is parsed in the invariant culture so 1.5 reads the same on
                // every machine.
                Host.Step((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Host.frameTime));
                break;
            case "axis":
                Host.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "key":
                // The key is named as a KeyCode member, such as Escape; two frames are stepped
                // after the press.
                Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Host.Step(2);
                break;
            case "get":
                Console.WriteLine(words[1] + " = " + Show(BindingUtility.GetValue(Source(words[1]), Member(words[1]))));
                break;
            case "set":
                // The text goes to BindingUtility as typed, then the member is read back, so the
                // printed value is what the binding now holds.
                BindingUtility.SetValue(Source(words[1]), Member(words[1]), words[2]);
                Console.WriteLine(words[1] + " = " + Show(BindingUtility.GetValue(Source(words[1]), Member(words[1]))));
                break;
            case "run":
                // The member must hold an ICommand, or the cast throws and is printed as an error;
                // a command whose CanExecute is false is reported and not executed.
                var command = (ICommand)BindingUtility.GetValue(Source(words[1]), Member(words[1]));
                if (!command.CanExecute())
                {
                    Console.WriteLine(words[1] + " cannot execute now");
                    break;
                }
                command.Execute();
                break;
            case "view":
                // A list view over the bound list, handed to the view model's view property.
                var view = new CollectionView((IEnumerable)BindingUtility.GetValue(Source(words[1]), Member(words[1])));
                // Only the first word of the third part names the target.
                var target = words[2].Split(' ')[0];
                BindingUtility.SetValue(Source(target), Member(target), view);
                views[target] = view;
                PrintView(target);
                break;
            case "show":
                PrintView(words[1]);
                break;
            case "list":
                foreach (var item in (IEnumerable)BindingUtility.GetValue(Source(words[1]), Member(words[1])))
                {
                    Console.WriteLine("  " + Show(item));
                }
                break;
            case "tap":
                Tap(words);
                break;
            case "box":
                // The open box's name is read before the click is passed on, so the line names the
                // box the button went to.
                var box = MessageBoxManager.Instance.CurrentMessagebox;
                Console.WriteLine("box " + (box == null ? "(none open)" : box.name) + " <- " + words[1]);
                MessageBoxManager.Instance.OnButtonClick((MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), words[1]));
                break;
            case "message":
                var open = MessageBoxManager.Instance.CurrentMessagebox;
                // Prints the text of the first Text found under the open box.
                Console.WriteLine(open == null ? "no message box open" : open.name + ": " + open.GetComponentInChildren<UnityEngine.UI.Text>().text);
                break;
            case "active":
                // Every word after active, split again on spaces, is a name; a name with no
                // matching object prints hidden, like an inactive one.
                foreach (var name in words.Skip(1).SelectMany(w => w.Split(' ')))
                {
                    var go = Find(name);
                    Console.WriteLine(name + (go != null && go.activeInHierarchy ? " shown" : " hidden"));
                }
                break;
            case "holes":
                foreach (var hole in UnityEngine.Object.FindObjectsOfType<PlayerController>())
                {
                    Console.WriteLine(string.Format("  {0}{1}: level {2}, exp bar {3:0.00}, size {4:0.00}, at {5}{6}", hole.playerName, hole.isPlayer ? " (player)" : "", hole.GetItemLevel(), hole.expImage.fillAmount, hole.HoleSize, hole.transform.position, hole.IsDead ? ", dead" : ""));
                }
                break;
            case "items":
                var items = UnityEngine.Object.FindObjectsOfType<ItemInfo>();
                // Walkers and cars are the RevivableItemInfo items split by isCar; locked counts
                // any item whose unlocked is false, so it overlaps the other counts.
                Console.WriteLine(string.Format("  {0} items: {1} walkers, {2} cars, {3} standing, {4} locked", items.Length,
                    items.Count(i => i is RevivableItemInfo && !((RevivableItemInfo)i).isCar), items.Count(i => i is RevivableItemInfo && ((RevivableItemInfo)i).isCar),
                    items.Count(i => i is StandingReviveItemInfo), items.Count(i => !i.unlocked)));
                break;
            case "inspect":
                var found = Find(words[1]);
                // An unknown name leaves found null and the command fails with an error; the
                // materials part is left out for objects with no Renderer below them.
                var renderer = found.GetComponentInChildren<Renderer>();
                Console.WriteLine(string.Format("  {0}: at {1}, layer {2}{3}", found.name, found.transform.position, LayerMask.LayerToName(found.layer),
                    renderer == null ? "" : ", materials " + string.Join(",", renderer.sharedMaterials.Select(m => m.name))));
                break;
            case "quit":
                quit = true;
                break;
            default:
                Console.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    static object Source(string path)
    {
        // The part before the first dot names the binding source and the rest is the member, so
        // for X.Y.Z the source is X and Member gives Y.Z; a path with no dot makes Substring
        // throw.
        var name = path.Substring(0, path.IndexOf('.'));
        var source = BindingManager.Instance.GetSource(name);
        if (source == null)
        {
            throw new ArgumentException("no binding source " + name);
        }
        return source;
    }

    static string Member(string path)
    {
        return path.Substring(path.IndexOf('.') + 1);
    }

    static GameObject Find(string name)
    {
        // Returns the first object with that exact name in FindObjectsOfType order, or null; of
        // objects sharing a name, only one is ever returned.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
    }

    static void PrintView(string name)
    {
        // Throws KeyNotFoundException for a name no view command has bound.
        var view = views[name];
        Console.WriteLine("  " + name + " shows " + view.Count + ":");
        foreach (var item in view)
        {
            Console.WriteLine("    " + Show(item));
        }
    }

    static void Tap(string[] words)
    {
        // The two coordinates may fall in the second and third parts: tap 100 200 gives xy = [100,
        // 200]; words past the second coordinate are ignored, and a single number makes xy[1]
        // throw.
        var xy = (words[1] + " " + (words.Length > 2 ? words[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var pointer = new PointerEventData { position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)) };
        var results = new List<RaycastResult>();
        EventSystem.RaycastAll(pointer, results);
        // Every hit is listed with its depth, in the order RaycastAll returns them.
        Console.WriteLine("  hit " + (results.Count == 0 ? "nothing" : string.Join(", ", results.Select(r => r.gameObject.name + " (depth " + r.depth + ")"))));
    }

    /// <summary>
    /// What a view shows of a value: lists by count, item models by their simple properties.
    /// </summary>
    static string Show(object value)
    {
        // Null, strings, primitives and enums print as they are, formatted in the invariant
        // culture, so 1.5f shows as 1.5.
        if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
        {
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        if (value is ICollection)
        {
            // Collections show only their count, such as 3 items.
            return ((ICollection)value).Count + " items";
        }
        // Other objects list their public, non-indexed string, primitive and enum properties as
        // Name=value, skipping image, info and icon names; an object with none of these shows as
        // an empty string.
        var parts = value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType.IsPrimitive || p.PropertyType.IsEnum))
            .Where(p => !p.Name.Contains("Image") && !p.Name.Contains("Info") && !p.Name.Contains("Icon") && p.Name != "BgImageName")
            .Select(p => p.Name + "=" + p.GetValue(value));
        return string.Join(" ", parts);
    }
}
