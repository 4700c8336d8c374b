// The scripts' jobs, run as the example joins them; the server is a file:// folder made here.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance, and so a new folder, for each test; the constructor resets the scene
/// and the quit flag, which are static and would otherwise carry over.
/// </summary>
public class JobsTest : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// The constructor sends the console here, so Debug messages from the scripts can be asserted
    /// on.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    string Saved => Application.streamingAssetsPath + "/Test/cube.ab";

    public JobsTest()
    {
        GameObject.scene.Clear();
        Application.hasQuit = false;
        // Set before Build, so Example.Build creates its StreamingAssets/Test and Managed folders
        // inside dir.
        Application.dataPath = dir + "/Game_Data";
        Application.productName = "Game";
        Directory.CreateDirectory(dir + "/server");
        Console.SetOut(log);
        Build();
    }

    void Build()
    {
        Example.Build();
        Example.Bundle.url = Example.Test.LoadContentInitPanelDLL.url = new Uri(dir + "/server/").AbsoluteUri;
    }

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void CubeTurnsBySpeedAboutDownEachFrame()
    {
        for (int i = 0; i < 10; i++) MonoBehaviour.Frame();
        // The expected value is wrapped into 0 to 360; a total turn of -50, for example, gives
        // (-50 % 360 + 360) % 360 = 310.
        Assert.Equal(310, Example.Cube.transform.eulerAngles.y);
    }

    [Fact]
    public void Btn1ShowsItsText()
    {
        Example.Run("Btn_1");
        Assert.Equal("Btn_1:sss 333333333333333333333", Example.Test.text.text);
    }

    [Fact]
    public void LoadDownloadsTheBundleThenLoadsTheSavedOne()
    {
        File.WriteAllText(dir + "/server/cube.ab", "UnityFS\nCube\n");
        Example.Run("Load");
        Assert.Equal("UnityFS\nCube\n", File.ReadAllText(Saved));
        Assert.Null(GameObject.Find("Cube(Clone)"));
        // Clearing drops the old panels from Frame's list, so only the rebuilt ones get Start and
        // Update in the second run.
        GameObject.scene.Clear();
        Build();
        Example.Run("Load");
        Assert.NotNull(GameObject.Find("Cube(Clone)"));
    }

    [Fact]
    public void StopRightAfterLoadSavesNothing()
    {
        File.WriteAllText(dir + "/server/cube.ab", "UnityFS\nCube\n");
        // Stop is clicked in the very next frame, and a stub request is never done in the frame it
        // was sent.
        Example.Run("Load", "Stop");
        Assert.False(File.Exists(Saved));
    }

    [Fact]
    public void LoadLogsAMissingFileAndWarnsOfASavedFileThatIsNoBundle()
    {
        Example.Run("Load");
        // The server folder has no cube.ab here, so the file-not-found message, prefixed by
        // LogError, is matched.
        Assert.Contains("Error: Could not find file", log.ToString());
        Assert.False(File.Exists(Saved));
        File.WriteAllText(Saved, "no bundle");
        Example.Run("Load");
        Assert.Contains("Warning: Run Window->Build example Bundles first.", log.ToString());
        Assert.Null(GameObject.Find("Cube(Clone)"));
    }

    [Fact]
    public void Btn2ShowsItsTextAndStartsTheHotUpdate()
    {
        Example.Run("Btn_2");
        Assert.Equal("Btn_2:sss cecessssssssssss", Example.Test.text.text);
        Assert.Equal(Application.dataPath, Example.Test.LoadContentInitPanelDLL.text.text);
        Assert.Contains("server/Assembly-CSharp.dll", log.ToString());
    }

    [Fact]
    public void HotUpdateSavesTheDllRestartsTheGameAndQuits()
    {
        // The assembly holding CubeR is served, so the saved bytes can be compared exactly.
        var served = File.ReadAllBytes(typeof(CubeR).Assembly.Location);
        File.WriteAllBytes(dir + "/server/Assembly-CSharp.dll", served);
        // A shell script at Game.exe, next to Game_Data, records that it ran by creating
        // Game.exe.started; the chmod step means this test needs sh and chmod.
        File.WriteAllText(dir + "/Game.exe", "#!/bin/sh\ntouch \"$0.started\"\n");
        Process.Start("chmod", "+x " + dir + "/Game.exe").WaitForExit();
        Example.Test.LoadContentInitPanelDLL.OnClickServer();
        Example.Run();
        Assert.Equal(served, File.ReadAllBytes(Application.dataPath + "/Managed/Assembly-CSharp.dll"));
        Assert.True(Application.hasQuit);
        // The started process runs on its own, so the test polls up to 50 times at 100 ms, about
        // five seconds.
        for (int i = 0; i < 50 && !File.Exists(dir + "/Game.exe.started"); i++) Thread.Sleep(100);
        Assert.True(File.Exists(dir + "/Game.exe.started"));
    }

    [Fact]
    public void HotUpdateDoesNothingWhenNotAsked()
    {
        Example.Test.LoadContentInitPanelDLL.OnClickServer(false);
        // False here means no routine is running after the call.
        Assert.False(MonoBehaviour.Frame());
        Assert.Null(Example.Test.LoadContentInitPanelDLL.text.text);
    }
}
