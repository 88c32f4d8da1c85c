using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The singletons and settings are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with an empty data folder, LANG=en and the content server stand-in serving
/// stubs/content, and builds the example's scene as the start does.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected static readonly string Content =
        Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/content"));
    protected static readonly string Data = Path.Combine(Path.GetTempPath(), "wordgame-tests-" + Environment.ProcessId);
    static ContentServer server;
    static int port;

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Data);
        Environment.SetEnvironmentVariable("LANG", "en");
        foreach (string folder in new[] { Data, Data + "-content" })
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        PlayerPrefs.DeleteAll();
        Serve(Content);
    }

    // The port stays the same, since http_proxy is read once.
    protected static void Serve(string folder)
    {
        StopServer();
        server = new ContentServer(folder, port);
        port = server.Port;
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    protected static void StopServer()
    {
        server?.Stop();
        server = null;
    }

    // A copy of stubs/content that a test may change.
    protected static string ContentCopy()
    {
        string folder = Path.Combine(Data + "-content", Guid.NewGuid().ToString());
        foreach (string file in Directory.GetFiles(Content, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(Content, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return folder;
    }

    protected static void Start() => Program.Root = Scene.Build();

    protected static void StartToMenu()
    {
        Start();
        RunUntil(() => Find("MainPanel").activeSelf);
    }

    // The app closed and started again, its data kept.
    protected static void RestartToMenu()
    {
        UnityEngine.Object.Destroy(Program.Root);
        Engine.RunFrame();
        StartToMenu();
    }

    protected static void RunUntil(Func<bool> condition)
    {
        DateTime deadline = DateTime.Now.AddSeconds(10);
        while (!condition() && DateTime.Now < deadline)
        {
            Engine.RunFrame();
            Thread.Sleep(2);
        }
        Assert.True(condition());
    }

    protected static GameObject Find(string name) => Program.Find(name);

    protected static Category Category(string name) =>
        ContentManager.Instance.categories.SelectMany(c => c.CurrCategories).Single(c => c.Name == name);

    public void Dispose()
    {
        if (Program.Root) UnityEngine.Object.Destroy(Program.Root);
        Engine.RunFrame();
    }
}
