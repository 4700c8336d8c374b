// The host's part: builds in code what the scene would hold, runs its frames and clicks its buttons.
// Example.exe [server-url] [button ...], buttons Btn_1, Btn_2, Load, Stop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Forever;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects a scene would hold and drives them through the stub player loop. Main
/// calls Build and treats a first argument that is not a button name as the server URL of both
/// loading panels. It then runs frames with the button-name arguments as clicks and prints the
/// panels' texts, the cube's rotation and the scene's names. Build has to run before Run is given
/// clicks, because Run looks each click up in Buttons.
/// </summary>
public static class Example
{
    public static CubeR Cube;
    public static CubeTest Test;
    public static LoadContentInitPanel Bundle;
    public static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();

    public static void Main(string[] args)
    {
        Console.WriteLine("Example started: " + string.Join(" ", args));
        Build();
        // For example, a URL followed by Load sets both urls and clicks Load, while Load alone
        // keeps the urls the panels already hold.
        if (args.Length > 0 && !Buttons.ContainsKey(args[0]))
            Bundle.url = Test.LoadContentInitPanelDLL.url = args[0];
        // Names not in Buttons are dropped, so Run never looks up an unknown key.
        Run(args.Where(Buttons.ContainsKey).ToArray());
        Console.WriteLine("Test panel: " + Test.text.text);
        Console.WriteLine("DLL panel: " + Test.LoadContentInitPanelDLL.text.text);
        Console.WriteLine("Cube rotation: " + Cube.transform.eulerAngles);
        Console.WriteLine("Scene: " + string.Join(", ", GameObject.scene.Select(g => g.name)));
    }

    public static void Build()
    {
        Directory.CreateDirectory(Application.streamingAssetsPath + "/Test");
        Directory.CreateDirectory(Application.dataPath + "/Managed");
        Cube = new GameObject("Cube").AddComponent<CubeR>();
        var panel = new GameObject("TestPanel");
        Test = panel.AddComponent<CubeTest>();
        Test.text = panel.AddComponent<Text>();
        Test.sss = "sss";
        Test.Btn_1 = AddButton("Btn_1");
        Test.Btn_2 = AddButton("Btn_2");
        var dllPanel = new GameObject("DLLPanel");
        Test.LoadContentInitPanelDLL = dllPanel.AddComponent<LoadContentInitPanelDLL>();
        Test.LoadContentInitPanelDLL.text = dllPanel.AddComponent<Text>();
        Bundle = new GameObject("BundlePanel").AddComponent<LoadContentInitPanel>();
        AddButton("Load").onClick.AddListener(Bundle.OnClickServer);
        AddButton("Stop").onClick.AddListener(Bundle.StopCoroutines);
    }

    /// <summary>
    /// Building again replaces the entry under the same name, so Buttons holds the newest button.
    /// </summary>
    static Button AddButton(string name) => Buttons[name] = new GameObject(name).AddComponent<Button>();

    // The first frame, one frame a click, then 60 more and on while a routine runs, unless the game quits.
    public static void Run(params string[] clicks)
    {
        MonoBehaviour.Frame();
        foreach (var name in clicks.TakeWhile(name => !Application.hasQuit))
            MonoBehaviour.Frame(Buttons[name].onClick.Invoke);
        // Frame is evaluated before the count, so it runs on every pass; with no routine running,
        // passes 1 to 60 run 60 frames, and after that the loop goes on only while Frame reports a
        // routine.
        for (int frame = 1; !Application.hasQuit && (MonoBehaviour.Frame() || frame < 60); frame++)
            Thread.Sleep(16);
    }
}
