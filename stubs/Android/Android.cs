// Stand-ins for the phone app around the game (the Java side that AndroidJavaClass reaches). Each class
// has the full name of the Java class the game names. Native replies go back as "name^args" to the
// object the game's PluginMessageCenter lives on, one frame after the message that asked for them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace zenvino.sd.com.zenvino
{
    /// <summary>
    /// Records every message the game sends. Billing answers unpaid unless a test's own call asked for
    /// paid; sign-in, photo album and microphone answer with what the host set, else not at all.
    /// </summary>
    public static class AndroidMessageCenter
    {
        const string Receiver = "[singleton] PluginInterface";

        /// <summary>Every message sent: (event name, param1, param2).</summary>
        public static readonly List<(string msg, string p1, string p2)> Sent = new List<(string, string, string)>();

        static string sPaidPayId;
        static string sOtherLogin;
        static string sPhotoPath;
        static float? sMicrophoneLevel;
        static bool sMicrophoneOn;
        static readonly Queue<string> sReplies = new Queue<string>();

        public static void SendMessageToAndroid(string msg, string param1, string param2)
        {
            Sent.Add((msg, param1, param2));
            switch (msg)
            {
                case "unity.pay":
                    if (sPaidPayId != null)
                    {
                        Reply("data.pay^0^{\"response\":{\"id\":\"" + sPaidPayId + "\",\"state\":\"approved\"}}");
                        sPaidPayId = null;
                    }
                    else Reply("data.pay^-1^null");
                    break;
                case "unity.otherLogin":
                    if (sOtherLogin != null) Reply("data.other_login^" + sOtherLogin);
                    break;
                case "unity.get_photo_album":
                    // At most the count asked for; an empty count sets no limit.
                    if (sPhotoPath != null && (string.IsNullOrEmpty(param1) || int.Parse(param1) > 0)) Reply("storage.photo_album^" + sPhotoPath);
                    break;
                case "microphone.start":
                    sMicrophoneOn = true;
                    NativeSide.Ensure();
                    break;
                case "microphone.stop":
                    sMicrophoneOn = false;
                    break;
            }
        }

        static void Reply(string message)
        {
            sReplies.Enqueue(message);
            NativeSide.Ensure();
        }

        internal static void Tick()
        {
            while (sReplies.Count > 0) global::com.unity3d.player.UnityPlayer.UnitySendMessage(Receiver, "MessageFromPlugin", sReplies.Dequeue());
            if (sMicrophoneOn && sMicrophoneLevel.HasValue)
                global::com.unity3d.player.UnityPlayer.UnitySendMessage(Receiver, "MessageFromPlugin", "input.microphone^" + sMicrophoneLevel.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Test only: the next payment is approved with this pay id.</summary>
        public static void ApproveNextPayment(string payId) { sPaidPayId = payId; }
        /// <summary>Host: the account the sign-in service answers with (type, user id, nickname, token, platform).</summary>
        public static void SetSignInAccount(string type, string userId, string nickname, string token, string pf)
        {
            sOtherLogin = string.Join("^", type, userId, nickname, token, pf);
        }
        /// <summary>Host: the picture the user chooses in the photo album.</summary>
        public static void SetChosenPhoto(string path) { sPhotoPath = path; }
        /// <summary>Host: the blowing level the microphone reports each frame while it is on.</summary>
        public static void SetMicrophoneLevel(float? level) { sMicrophoneLevel = level; }
        public static bool MicrophoneOn { get { return sMicrophoneOn; } }

        public static void Reset()
        {
            Sent.Clear();
            sReplies.Clear();
            sPaidPayId = sOtherLogin = sPhotoPath = null;
            sMicrophoneLevel = null;
            sMicrophoneOn = false;
        }
    }

    /// <summary>The native side's turn in each frame: queued replies, then the microphone level.</summary>
    internal sealed class NativeSide : MonoBehaviour
    {
        static NativeSide sInstance;

        internal static void Ensure()
        {
            if (sInstance != null) return;
            var go = new GameObject("[native side]");
            DontDestroyOnLoad(go);
            sInstance = go.AddComponent<NativeSide>();
        }

        void Update() { AndroidMessageCenter.Tick(); }
    }
}

namespace com.unity3d.player
{
    public class Activity { }

    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();

        /// <summary>How the native side answers: finds the object by name and calls the method with the text.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            var go = GameObject.Find(gameObjectName);
            if (go == null)
            {
                Debug.LogWarning("[native] UnitySendMessage: no object " + gameObjectName);
                return;
            }
            go.SendMessage(methodName, message);
        }
    }
}

namespace com.sdo.rendadex.lib
{
    public static class AppUtils
    {
        /// <summary>The app's manifest meta-data: the setting of the same name (UMENG_CHANNEL).</summary>
        public static string getAppMetaData(object activity, string key)
        {
            return Environment.GetEnvironmentVariable(key) ?? string.Empty;
        }
    }
}
