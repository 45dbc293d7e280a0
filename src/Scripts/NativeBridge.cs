/*
 * Vibrates the phone for the given milliseconds on Android by asking Unity's current activity for
 * the vibrator system service through JNI; other platforms do nothing.
 */
using UnityEngine;

public class NativeBridge
{
    // 手机震动(毫秒)
    public static void Vibration(long milliseconds)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var vibrator = activity.Call<AndroidJavaObject>("getSystemService", "vibrator");
        vibrator.Call("vibrate", milliseconds);
    }
}
