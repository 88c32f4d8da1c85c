// The start: builds the scene, runs frames about 60 a second and takes one command a line from standard
// input until its end: tap X, open X, close X, call X Method args, wait S, screen, ad.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using SA.CrossPlatform.Advertisement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every command resolves names by walking down from Root in Main's loop on the main thread, so
/// objects that are not under Root are never found, tapped or listed, such as the Prefabs holder
/// that Scene.Build leaves unparented.
/// </summary>
public static class Program
{
    public static GameObject Root;

    public static void Main()
    {
        // Build returns the root already activated, so the scene's Awake and OnEnable calls have
        // run before the first frame below.
        Root = Scene.Build();
        var commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so lines are read on their own thread and handed to the frame
        // loop through the collection; IsBackground lets the process exit while that thread still
        // waits for input.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // After this, IsCompleted turns true once every queued line has been taken.
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        Image loadingBar = Find("LoadingBar").GetComponent<Image>();
        float shownFill = loadingBar.fillAmount;
        DateTime resume = DateTime.Now;
        // The loop runs until input has ended, every line is taken and any wait has passed; a last
        // line "wait 2" keeps frames running two more seconds.
        while (!commands.IsCompleted || DateTime.Now < resume)
        {
            Engine.RunFrame();
            Thread.Sleep(16);
            // The loading bar shows as it fills.
            if (loadingBar.gameObject.activeInHierarchy && loadingBar.fillAmount != shownFill) PrintFill(loadingBar);
            // Updated on every frame, even while the bar is hidden, so a change made while hidden
            // is not printed when the bar shows again.
            shownFill = loadingBar.fillAmount;
            // At most one command is taken per frame, and none while a wait runs.
            if (DateTime.Now >= resume && commands.TryTake(out string command))
            {
                // Only the verb is split off: "call GameManager StartGame" gives "call" and
                // "GameManager StartGame".
                string[] words = command.Trim().Split(' ', 2);
                if (words[0] == "wait")
                    resume = DateTime.Now.AddSeconds(double.Parse(words[1], CultureInfo.InvariantCulture));
                else
                    Run(words[0], words.Length > 1 ? words[1] : "");
            }
        }
    }

    static void Run(string verb, string argument)
    {
        try
        {
            switch (verb)
            {
                case "tap":
                    if (!Tap(argument)) Console.WriteLine("No button " + argument);
                    break;
                case "open":
                case "close":
                    // Find throws for an unknown name, and the catch below prints its message.
                    Find(argument).SetActive(verb == "open");
                    break;
                case "call":
                    Call(argument.Split(' ', 3));
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "ad":
                    var ads = new UM_GoogleNonRewardedAds();
                    // IsReady is read right after Load returns, so the ad is shown only if loading
                    // finished inside the Load call.
                    ads.Load(result => Console.WriteLine(result.IsSucceeded ? "Ad loaded" : "Ad failed to load: " + result.Error));
                    if (ads.IsReady) ads.Show(() => Console.WriteLine("Ad closed"));
                    break;
                default:
                    Console.WriteLine("Commands: tap X, open X, close X, call X Method args, wait S, screen, ad");
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a thrown exception in another, so the inner one's message is
            // printed when there is one.
            Console.WriteLine((e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// Depth-first and parent before children, inactive objects included; each level is enumerated
    /// from a copy of its child list.
    /// </summary>
    public static IEnumerable<GameObject> All(GameObject go) =>
        new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(child => All(child.gameObject)));

    /// <summary>
    /// Unlike GameObject.Find, this returns inactive objects too, and it returns the first match in
    /// hierarchy order.
    /// </summary>
    public static GameObject Find(string name) =>
        All(Root).FirstOrDefault(go => go.name == name) ?? throw new ArgumentException("No object " + name);

    // Presses the active, interactable button named label or showing the text label; the last one in the
    // hierarchy is drawn on top.
    public static bool Tap(string label)
    {
        // The label may be on any Text in the button or below it, so "tap Animals" presses a row
        // whose Name child shows Animals.
        Button button = All(Root).Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Button>())
            .LastOrDefault(b => b != null && b.interactable &&
                                 (b.gameObject.name == label || All(b.gameObject).Any(go => go.GetComponent<Text>()?.text == label)));
        button?.onClick.Invoke();
        return button != null;
    }

    // Calls a public method of a component on the object named X (or of the component type X) and prints
    // what it returns; the last argument takes the rest of the line.
    static void Call(string[] words)
    {
        string rest = words.Length > 2 ? words[2] : "";
        foreach (Component component in All(Root).SelectMany(go => go.GetComponents<Component>())
                     .Where(c => c.gameObject.name == words[0] || c.GetType().Name == words[0]))
        {
            foreach (MethodInfo method in component.GetType().GetMethods().Where(m => m.Name == words[1]))
            {
                ParameterInfo[] parameters = method.GetParameters();
                // Splitting into exactly as many parts as there are parameters lets the last one
                // keep its spaces: for two parameters, "a b c" gives "a" and "b c", and "a" alone
                // gives one part, so that method is skipped.
                string[] values = parameters.Length == 0 ? new string[0] : rest.Split(' ', parameters.Length);
                if (values.Length != parameters.Length || parameters.Length == 0 && rest != "") continue;
                // Enums are parsed by name and other types are converted with the invariant
                // culture, so "1.5" becomes a float of 1.5. A value that fails to convert throws
                // out of Call, and no later method is tried.
                object[] arguments = parameters.Select((p, i) => p.ParameterType.IsEnum
                    ? Enum.Parse(p.ParameterType, values[i])
                    : Convert.ChangeType(values[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                object result = method.Invoke(component, arguments);
                // A void method prints nothing.
                if (method.ReturnType != typeof(void)) Console.WriteLine(Describe(result));
                return;
            }
        }
        Console.WriteLine("No method " + words[0] + " " + words[1]);
    }

    /// <summary>
    /// A value that is not a string, primitive or enum prints its public fields as "name: value"
    /// pairs, or an empty line if it has none.
    /// </summary>
    static string Describe(object value) =>
        value == null ? "null" :
        value is string || value.GetType().IsPrimitive || value.GetType().IsEnum ? value.ToString() :
        string.Join(", ", value.GetType().GetFields().Select(f => f.Name + ": " + f.GetValue(value)));

    static void PrintFill(Image loadingBar) =>
        Console.WriteLine("loading bar: " + loadingBar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));

    static void PrintScreen()
    {
        List<GameObject> shown = All(Root).Where(go => go.activeInHierarchy).ToList();
        foreach (GameObject go in shown.Where(go => go.GetComponent<Text>() != null))
            Console.WriteLine("text " + go.transform.parent.gameObject.name + "/" + go.name + ": " + go.GetComponent<Text>().text);
        foreach (GameObject go in shown.Where(go => go.name == "LoadingBar")) PrintFill(go.GetComponent<Image>());
        Console.WriteLine("buttons: " + string.Join(", ", shown.Where(go => go.GetComponent<Button>() != null && go.GetComponent<Button>().interactable)
            .Select(go => go.GetComponentInChildren<Text>()?.text is string text && text != "" ? text : go.name)));
        Console.WriteLine("sleep timeout: " + Screen.sleepTimeout + ", gyro: " + (Input.gyro.enabled ? "on" : "off"));
        Console.WriteLine("playing: " + string.Join(", ", shown.Where(go => go.GetComponent<AudioSource>() != null && go.GetComponent<AudioSource>().isPlaying)
            .Select(go => go.name)));
    }
}
