/*
 * Schedules an Android local notification through TestAndroidBridge and does nothing on other
 * platforms.
 */
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour
{
    public static LocalNotificationManager _inst;

    public void SetNotificationMessage(string message, int hour, int minute, int second, bool isRepeatDay)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        TestAndroidBridge.callAndroid();//初始化channel
        // The first argument is hour and minute converted to seconds: hour 9, minute 30, second 15
        // gives 9*3600 + 30*60 = 34200.
        TestAndroidBridge.androidNotification(hour * 60 * 60 + minute * 60, "Bumper Battle", message, isRepeatDay); //设置本地推送
    }

    public void NotificationMessage(string message, System.DateTime newDate, bool isRepeatDay)
    {
    }

    private void Awake()
    {
        _inst = this;
        CleanNotification();
    }

    private void CleanNotification()
    {
        Debug.Log("clear notification");
    }
}
