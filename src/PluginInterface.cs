/*
 * A singleton bridge that sends messages to an Android Java class and owns the component that
 * receives replies. Java class handles are cached in a static dictionary keyed by short class
 * name, and each full name is built by prefixing packageName. Awake attaches a PluginMessageCenter
 * to the same GameObject and exposes it through MessageCenter.
 */
using UnityEngine;
using System.Collections.Generic;

public class PluginInterface : Singleton<PluginInterface>
{
    #region  Constant
    private const string packageName = "zenvino.sd.com.zenvino.";
    #endregion

    private static Dictionary<string, AndroidJavaClass> s_AndroidPlayer = new Dictionary<string, AndroidJavaClass>();


    private PluginMessageCenter messageCenter;

    public PluginMessageCenter MessageCenter
    {
        get { return messageCenter; }
    }

    private static AndroidJavaClass getAndroidPlayer( string className)
    {
        AndroidJavaClass javaClass = null;
        if (null != PluginInterface.s_AndroidPlayer)
        {
            if (PluginInterface.s_AndroidPlayer.ContainsKey(className))
            {
                javaClass = PluginInterface.s_AndroidPlayer[className];
            }
            else
            {
                // The first request for a name creates the handle and caches it, so later calls
                // reuse it; "AndroidMessageCenter" resolves to the package prefix followed by that
                // name.
                javaClass = new AndroidJavaClass(packageName + className);
                PluginInterface.s_AndroidPlayer.Add(className, javaClass);
            }
        }

        return javaClass;
    }

    // Use this for initialization
    void Awake()
    {
        // Adding the receiver here ties its lifetime to this singleton's GameObject.
        messageCenter = this.gameObject.AddComponent<PluginMessageCenter>();
    }

    #region public interface
    public static void SendMessageToPlugin(string msg, string param1, string param2)
    {
        Debug.LogFormat("[unity] SendMessageToPlugin() eventName = {0} , param1 = {1} , param2 = {2}, at: {3}", msg, param1, param2, Time.realtimeSinceStartup);
        AndroidJavaClass SendCenter = getAndroidPlayer("AndroidMessageCenter");
        // Invokes the Java static method SendMessageToAndroid with the three strings unchanged.
        SendCenter.CallStatic("SendMessageToAndroid", msg, param1, param2);
    }
    #endregion

}
