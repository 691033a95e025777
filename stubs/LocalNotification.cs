// Stands in for the local-notification plugin (a device service): scheduled notifications are logged and kept in
// LocalNotification.Scheduled, by id, for a test to read.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Notification
    {
        public int id;
        public long delaySeconds;
        public long repeatSeconds;
        public string title;
        public string text;
    }

    public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

    public static void SendRepeatingNotification(int id, long delay, long repeat, string title, string text, Color32 color,
        bool sound, bool vibrate, bool lights)
    {
        Scheduled[id] = new Notification { id = id, delaySeconds = delay, repeatSeconds = repeat, title = title, text = text };
        Debug.Log($"[notification] scheduled {id} in {delay} s, every {repeat} s: {title} / {text}");
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
        Debug.Log($"[notification] cancelled {id}");
    }
}
