using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does, with saved settings of its own, as on a new phone.
public abstract class GameTest
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    protected Host host;

    protected GameTest()
    {
        Restart();
    }

    // A new start of the app: what the process held is gone, the saved settings stay; an Android phone unless saved says.
    protected void Restart(Action saved = null)
    {
        Environment.SetEnvironmentVariable("PLAYER_PREFS", prefs);
        Application.platform = RuntimePlatform.Android;
        saved?.Invoke();
        PurchaseManager.isNoAds = false;
        UnityPurchasing.TestStorePays = false;
        MoPubAndroid.Calls.Clear();
        UnityPurchasing.Calls.Clear();
        AppsFlyer.Calls.Clear();
        AndroidJavaObject.Calls.Clear();
        host = new Host();
    }

    protected void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Assert.Equal("", host.Run(line));
        }
    }

    protected void Play()
    {
        Run("click play", "wait 3.2");
    }

    protected void WinRound()
    {
        // a car already out may be gone: only the others fall
        for (int n = 1; n <= 5; n++)
        {
            host.Run("fall " + n);
        }
    }

    protected Car Car(string name)
    {
        return host.CarNamed(name);
    }

    protected static string Text(GameObject view, string name)
    {
        return view.transform.Find(name).GetComponent<Text>().text;
    }

    protected static UIManager UI => UIManager.Instance;

    protected static Vector3 Velocity(Car car)
    {
        return car.GetComponent<Rigidbody>().velocity;
    }

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
    }

    protected static Vector3 Along(float heading, float length)
    {
        return new Vector3(MathF.Sin(heading * MathF.PI / 180) * length, 0, MathF.Cos(heading * MathF.PI / 180) * length);
    }
}
