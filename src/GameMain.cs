/*
 * Entry component that bridges the native plugin and the game. Awake keeps it across scene loads,
 * initializes PluginInterface, builds the table pairing integer app-event ids with handler methods
 * and tells the input manager the camera size. Start registers those handlers with
 * NotificationCenter, sends unity.init to the plugin and runs the start-page coroutine, and
 * OnDestroy unregisters them and sends unity.quit. Each handler decodes the plugin's string array
 * with a WB_ reader and re-fires the result as a qhEvent.GlobalEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using Models;
using qhUtil;
using qhEvent;
using qhInput;

/// <summary>
/// Pairs an app-event id with the delegate that handles it; build_event_slot keeps these so the
/// same delegate objects are passed to AddObsever and RemoveObsever.
/// </summary>
public struct AppEventHandler
{
    public int mId;
    public OnAppEventDelegate mProc;

    public AppEventHandler(int id_, OnAppEventDelegate proc_)
    {
        mId = id_;
        mProc = proc_;
    }
}

/// <summary>
/// Integer event ids are computed once, when the class is first used, from each string's
/// GetHashCode, and handlers are registered and matched by these integers.
/// </summary>
public class app_event
{
    //字符串的hash code在.net实现与iOS不一样，所以用整数不用字符串

    public static int VIEW_RESIZE = ("view.resize").GetHashCode();
    public static int INPUT_MICROPHONE = ("input.microphone").GetHashCode();
    public static int STORAGE_PHOTO_ALBUM = ("storage.photo_album").GetHashCode();
    public static int DATA_OTHER_LOGIN = ("data.other_login").GetHashCode();
    public static int DATA_PAY = ("data.pay").GetHashCode();
}

// 业务逻辑事件 名称
// 本地事件的名字最后一定要和AppEventDelegateI中的依照一定规则进行映射
public class unity_event
{
    public const string UNITY_INIT = "unity.init";
    public const string UNITY_QUIT = "unity.quit";
    public const string UNITY_SHARE = "unity.share";
    public const string UNITY_SHAREPIC = "unity.sharePic";
    public const string UNITY_RATING = "unity.rating";
    public const string UNITY_STATISTICS = "unity.statistics";
    public const string UNITY_FB_STATISTICS = "unity.fb.statistics";


    public const string UNITY_OTHER_LOGIN = "unity.otherLogin";
    public const string UNITY_PAY = "unity.pay";
    public const string UNITY_GET_PHOTO_ALBUM = "unity.get_photo_album";

    public const string UNITY_OPEN_URL = "unity.open_url";
    public const string UNITY_LANGUAGE = "unity.language";
    

    public const string MICROPHONE_START = "microphone.start";
    public const string MICROPHONE_STOP = "microphone.stop";
}

public class WB_Rect_I
{
    public RectInt value;

    /// <summary>
    /// Parses four consecutive integers (xMin, yMin, width, height) starting at seek_offset and
    /// returns the offset just past them, so an offset of 1 gives back 5; a non-integer cell makes
    /// int.Parse throw.
    /// </summary>
    public int read(string[] param, int seek_offset)
    {
        string xMin = param[seek_offset++];
        string yMin = param[seek_offset++];
        string width = param[seek_offset++];
        string height = param[seek_offset++];

        value.xMin = int.Parse(xMin);
        value.yMin = int.Parse(yMin);
        value.width = int.Parse(width);
        value.height = int.Parse(height);

        return seek_offset;
    }
}

public class WB_Microphone
{
    public float mVolume;

    public int read(string[] param, int seek_offset)
    {
        string volume = param[seek_offset++];
        // The plugin writes the volume with a decimal point, whatever the device's culture.
        mVolume=float.Parse(volume, System.Globalization.CultureInfo.InvariantCulture);
        
        return seek_offset;
    }
}

// deal with one string value
public class WB_String
{
    public string value;

    /// <summary>
    /// Takes the cell at seek_offset as it is and returns the next offset.
    /// </summary>
    public int read(string[] param, int seek_offset)
    {
        value = param[seek_offset++];

        return seek_offset;
    }
}

public class WB_OtherLogin
{

    public string type;
    public string userId;
    public string nickname;
    public string token;
    public string pf;

    /// <summary>
    /// Fields come from fixed positions 1 to 5 of the array, so the array needs at least six
    /// entries.
    /// </summary>
    public void read(string[] param)
    {
        type = param[1];
        userId = param[2];
        nickname = param[3];
        token = param[4];
        pf = param[5];
    }
}


public class WB_PAY
{
    public string resultCode;
    /// <summary>
    /// Stays "0" unless the payload holds a response whose state is "approved".
    /// </summary>
    public string payId = "0";
    public void read(string[] param)
    {
        resultCode = param[1];

        string result_data = param[2];
        // An empty payload, or the text null in any letter case, is skipped; JSON that fails to
        // parse is swallowed by the catch, leaving payId as "0".
        if (false == string.IsNullOrEmpty(result_data) && result_data.ToLower()!="null")
        {
            try
            {
                Models.PayMssage pay = JsonUtility.FromJson<Models.PayMssage>(result_data);
                if (pay != null && pay.response != null && pay.response.state == "approved")
                {
                    payId = pay.response.id;
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

public class GameMain : MonoBehaviour {

    RectInt d_view_rect;

    public GameObject audioControl;

    AppEventHandler[] d_event_slot;

    public qhInput.InputMgr d_input_mgr;

    void Awake ()
    {
		Debug.Log("<color=green>[unity]: GameMain Awake</color>");

        // Keeps this component across scene loads, so the plugin handlers registered in Start stay
        // in place until OnDestroy.
        DontDestroyOnLoad(this);

        // 初始化与plugin交互的模块
        Singleton<PluginInterface>.Instance.Init();

        // 注册该类来处理plugin发来的消息
        build_event_slot();

		// Until the plugin reports a view.resize, the view size is the main camera's pixel size.
		d_view_rect = new RectInt(0, 0, Camera.main.pixelWidth, Camera.main.pixelHeight);

		d_input_mgr.onViewResize(d_view_rect.width, d_view_rect.height);
    }
	
	// Use this for initialization
	void Start () {

		Debug.Log("<color=green>[unity]: GameMain Start</color>");

        StatisticsUtils.GLogEnterGame(this);
        audioControl.GetComponent<AudioSource>().PlayDelayed(2f);

        // Registration uses the table built in Awake, which runs before Start.
        register_event();

        // query plugin to get user info
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_INIT, string.Empty, string.Empty);

        StartCoroutine(HideStartPage());
	}

    public void OnDestroy()
    {
        // unregister_event skips the work when the table was never built.
        unregister_event();
		PluginInterface.SendMessageToPlugin(unity_event.UNITY_QUIT, string.Empty, string.Empty);
    }

    // Update is called once per frame
    void Update () {
    }

    void build_event_slot()
    {
        d_event_slot = new AppEventHandler[]{
                new AppEventHandler(app_event.VIEW_RESIZE, new OnAppEventDelegate( on_event_VIEW_RESIZE)),
                new AppEventHandler(app_event.INPUT_MICROPHONE, new OnAppEventDelegate( on_event_INPUT_MICROPHONE)),
                new AppEventHandler(app_event.STORAGE_PHOTO_ALBUM, new OnAppEventDelegate( on_event_STORAGE_PHOTO_ALBUM)),
                new AppEventHandler(app_event.DATA_OTHER_LOGIN, new OnAppEventDelegate( on_event_DATA_OTHER_LOGIN)),
                new AppEventHandler(app_event.DATA_PAY, new OnAppEventDelegate( on_event_DATA_PAY)),
        };
    }

    void register_event()
    {
        NotificationCenter notification_center = NotificationCenter.GetInstance();

        foreach (var event_handler in d_event_slot)
        {
            notification_center.AddObsever(event_handler.mId, event_handler.mProc);
        }
    }

    void unregister_event()
    {
        if (d_event_slot != null)
        {
            NotificationCenter notification_center = NotificationCenter.GetInstance();

            foreach (var event_handler in d_event_slot)
            {
                notification_center.RemoveObsever(event_handler.mId, event_handler.mProc);
            }
        }
    }

    // on_event_...
    void on_event_VIEW_RESIZE(int name, string[] param)
    {
        WB_Rect_I rect = new WB_Rect_I();
        // The rectangle starts at index 1 of the array, and the log prints it next to the camera's
        // own pixel size for comparison.
        rect.read(param, 1);

		d_view_rect = rect.value;
		d_input_mgr.onViewResize(d_view_rect.width, d_view_rect.height);

		int unity_view_width = Camera.main.pixelWidth;
		int unity_view_height = Camera.main.pixelHeight;
		Debug.LogFormat("[unity] view.resize, {0}, {1}, {2}, {3}", d_view_rect.width, d_view_rect.height, unity_view_width, unity_view_height);

    }

    void on_event_INPUT_MICROPHONE(int name, string[] param)
    {
        WB_Microphone microphone = new WB_Microphone();
        microphone.read(param, 1);

        // Decoded payloads are passed on with a null sender, and listeners receive the WB_ object
        // itself as the event argument.
        GlobalEvent.fire(ID.input_microphone, null, microphone);
    }

    void on_event_STORAGE_PHOTO_ALBUM(int name, string[] param)
    {
        WB_String url = new WB_String();
        url.read(param, 1);

        GlobalEvent.fire(ID.input_photoalbum, null, url);
    }

    void on_event_DATA_OTHER_LOGIN(int name, string[] param)
    {
        WB_OtherLogin other = new WB_OtherLogin();
        other.read(param);

        GlobalEvent.fire(ID.input_otherlogin, null, other);
    }

    void on_event_DATA_PAY(int name, string[] param)
    {
        WB_PAY pay = new WB_PAY();
        pay.read(param);

        GlobalEvent.fire(ID.input_pay, null, pay);
    }

	/// <summary>
	/// 隐藏开始界面动画
	/// </summary>
    private IEnumerator HideStartPage()
    {
        // Timing: 4.4 s after Start, the start page's first Graphic fades to alpha 0 over 0.6 s,
        // ignoring time scale. After a further 0.6 s wait the next scene loads, about 5 s after
        // Start.
        yield return new WaitForSeconds(4.4f);
		float cCrossFadeTime = 0.6f;
		var startPage = GameObject.Find("Canvas/startPage");
		// 开始界面自动渐隐
		startPage.GetComponentInChildren<Graphic>().CrossFadeAlpha(0f, cCrossFadeTime, ignoreTimeScale : true);
		// 跳到欢迎界面/订单界面
		yield return new WaitForSeconds(cCrossFadeTime);
        User userModel = JsonUtility.FromJson<User>(CharInfo.Instance.EverUserInfo);

        // A saved user with a non-zero Id goes to Order once the tutorial is initialized, and to
        // Index otherwise; no saved user, or Id 0, goes to Welcome.
        if (userModel != null && userModel.Id != 0)
        {
			// 教程初始化过则跳转到订单界面
			if (CharInfo.Instance.IsTutorialInit())
			{
				Misc.LoadScene("Order");
			}
			// 不然则跳转到index
			else
			{
				Misc.LoadScene("Index");
			}
        }
        else
        {
            Misc.LoadScene("Welcome");
        }
    }

}
