/*
 * Splits a caret-separated plugin message and posts all the fields, including the first, to
 * NotificationCenter under the hash of the first field.
 */
using UnityEngine;

public class PluginMessageCenter : MonoBehaviour
{
    public void MessageFromPlugin(string message)
    {
        Debug.LogFormat("[unity] Message From Plugin : {0}, TimeStamp: {1}", message, Time.realtimeSinceStartup);

        string[] info = message.Split(new char[]
        {
            '^'
        });
        // "login^ok" posts under "login".GetHashCode() with parameters {"login","ok"}.
        NotificationCenter.GetInstance().PostNotification(info[0].GetHashCode(), info);
    }
}
