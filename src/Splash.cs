/*
 * Picks a channel-specific splash image at startup on Android. It asks a Java helper class for a
 * meta-data value of the current Activity, and for four known channel values it loads the matching
 * sprite into imgStart; any other value leaves the image as set up in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    public Image imgStart;

    void Start()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                AndroidJavaClass jc2 = new AndroidJavaClass("com.sdo.rendadex.lib.AppUtils");
                // The Java helper is handed the Activity and a meta-data key; the returned string
                // is compared exactly by the switch below.
                string channel = jc2.CallStatic<string>("getAppMetaData", jo, "UMENG_CHANNEL");
                jc2.Dispose();
                switch (channel)
                {
                    case "yc-yyb":
                        LoadSplashImg("StartPage_yyb");
                        break;
                    case "yc-xiaomi":
                        LoadSplashImg("StartPage_xiaomi");
                        break;
                    case "yc-360zs":
                        LoadSplashImg("StartPage_360zs");
                        break;
                    case "yc-ali":
                        LoadSplashImg("StartPage_ali");
                        break;
                    // An unmatched or null channel falls through here and keeps the existing
                    // sprite.
                    default: break;
                }
            }
        }
    }

    private void LoadSplashImg(string name)
    {
        var splashSprite = Singleton<AssetMgr>.Instance.LoadAsset<Sprite>("Assets/UI/start/" + name + ".png");
        // A failed load leaves the current sprite in place rather than clearing it.
        if (splashSprite != null)
        {
            imgStart.sprite = splashSprite;
        }
    }

}
