/*
 * Forwards calls to methods of the Unity player's current Android activity: one creates a
 * notification channel, the other schedules a notification.
 */
using UnityEngine;

public class TestAndroidBridge
{
    private static AndroidJavaObject Activity()
    {
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Each call looks up the activity again through UnityPlayer's static currentActivity
        // field.
        return player.GetStatic<AndroidJavaObject>("currentActivity");
    }

    // 创建通知channel
    public static void callAndroid()
    {
        Activity().Call("createNotificationChannel", "bumper_battle", "Bumper Battle");
    }

    // 每天seconds(当天的秒数)时推送通知
    public static void androidNotification(int seconds, string title, string content, bool repeatDay)
    {
        Activity().Call("scheduleNotification", seconds, title, content, repeatDay);
    }
}
