// Drives the game scene the way the host does: the builder, typed commands, kept prefs and logs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly List<string> Log = new List<string>();
    public readonly StringWriter Output = new StringWriter();
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid() + ".prefs");
    readonly HostConsole console;

    public Play()
    {
        NewAppRun();
        Debug.Output = null;
        Debug.Logged += Log.Add;
        PlayerPrefs.UseFile(prefsFile);
        UnityEngine.Random.InitState(1);
        console = new HostConsole(Output);
        SceneManager.SetBuilder(GameScene.Build);
    }

    // A fresh process as far as the game can tell: the engine and the values kept for one app run.
    public static void NewAppRun()
    {
        EngineLoop.Reset();
        AudioListener.volume = 1f;
        foreach (var sdk in new[] { typeof(MoPubManager), typeof(MaxSdkCallbacks) })
        {
            foreach (var handler in sdk.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
            {
                handler.SetValue(null, null);
            }
        }
        foreach (var field in new[] { "isNewUser", "willShowRoutineVIPPopup" })
        {
            typeof(CarUserDataManager).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .SetValue(null, field == "isNewUser" ? null : (object)true);
        }
    }

    // Starts the app: the first scene load and its first frame.
    public Play Start()
    {
        EngineLoop.LoadFirstScene("GameScene");
        EngineLoop.Step();
        return this;
    }

    // A first start of the app: the tutorial seen unless told otherwise, the given kept values,
    // and the consent dialog accepted.
    public static Play FirstStart(Action setPrefs = null, bool tutorialSeen = true)
    {
        var play = new Play();
        if (tutorialSeen)
        {
            PlayerPrefs.SetInt("IsTutorialShown", 1);
        }
        setPrefs?.Invoke();
        return play.Start().Do("call CustomConsentDialogPopup.OnAcceptButtonTap", "wait 1");
    }

    // Runs the game a frame at a time until done holds, for at most the given seconds, and checks it came.
    public void WaitFor(Func<bool> done, float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / EngineLoop.FrameTime) && !done(); frame++)
        {
            Do("wait 0.0167");
        }
        Assert.True(done());
    }

    // Quits and starts the app again; kept values stay.
    public Play Relaunch()
    {
        NewAppRun();
        return Start();
    }

    public Play Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            console.Execute(command);
        }
        return this;
    }

    public string Show()
    {
        Output.GetStringBuilder().Clear();
        console.Execute("show");
        return Output.ToString();
    }

    public static T Find<T>(int n = 1) where T : Component => (T)HostConsole.Find(typeof(T).Name + "#" + n);

    public void Dispose()
    {
        Debug.Logged -= Log.Add;
        EngineLoop.Reset();
        PlayerPrefs.UseFile(null);
        File.Delete(prefsFile);
    }
}
