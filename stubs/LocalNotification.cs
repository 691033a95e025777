// Stands in for the local-notification plugin (a device service): scheduled notifications are logged and their ids kept in
// LocalNotification.Scheduled for a test to read.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public static readonly HashSet<int> Scheduled = new HashSet<int>();

    public static void SendRepeatingNotification(int id, long delay, long repeat, string title, string text, Color32 color,
        bool sound, bool vibrate, bool lights)
    {
        Scheduled.Add(id);
        Debug.Log($"[notification] scheduled {id} in {delay} s, every {repeat} s: {title} / {text}");
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
        Debug.Log($"[notification] cancelled {id}");
    }
}
