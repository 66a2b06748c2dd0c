/*
 * Tests the game's input routing end to end, using RecordingController, which logs the name of
 * each injected call and keeps its last argument so tests can assert exact order. Native messages
 * reach the controllers through the plugin message center. Touches reach them through an InputMgr
 * placed in the scene. Each test sets up that path, creates controllers, pushes input, and
 * advances with Player.Frame before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using qhInput;
using UnityEngine;
using Xunit;
using zenvino.sd.com.zenvino;

/// <summary>A controller that records what ModelCtrlMgr hands it.</summary>
public class RecordingController : ModelController
{
    /// <summary>
    /// Event names in arrival order, so tests can compare whole sequences such as begin then click.
    /// </summary>
    public readonly List<string> Calls = new List<string>();
    public ArgTap LastTap;
    public readonly List<ArgTouch> Moves = new List<ArgTouch>();
    public List<ArgTouch> Ended;
    public readonly List<float> Scales = new List<float>();
    public WB_PAY Pay;
    public WB_Microphone Microphone;
    public override void injectClick(ArgTap t) { Calls.Add("click"); LastTap = t; }
    public override void injectTouchBegin(ArgTouch t) { Calls.Add("begin"); }
    public override void injectTouchMove(ArgTouch t) { Calls.Add("move"); Moves.Add(t); }
    /// <summary>
    /// Keeps the list reference it is handed; tests read its first and last entries as the start
    /// and end of the stroke.
    /// </summary>
    public override void injectTouchEnd(List<ArgTouch> tl) { Calls.Add("end"); Ended = tl; }
    public override void injectZoomBegin(ArgPinch t) { Calls.Add("zoomBegin"); }
    public override void injectZoomMove(ArgPinch t) { Calls.Add("zoom"); Scales.Add(t.mScale); }
    public override void injectZoomEnd(ArgPinch t) { Calls.Add("zoomEnd"); }
    public override void injectPay(WB_PAY t) { Calls.Add("pay"); Pay = t; }
    public override void injectMicrophone(WB_Microphone t) { Calls.Add("mic"); Microphone = t; }
}

public class InputTests : GameTest
{
    /// <summary>
    /// Builds the first scene and runs one frame, then returns the message center that tests feed
    /// raw caret-separated strings to.
    /// </summary>
    static PluginMessageCenter BootBridge()
    {
        GamePlayer.FirstScene.Build();
        Player.Frame();
        return Singleton<PluginInterface>.Instance.MessageCenter;
    }

    [Fact]
    public void J2_NativeBridge_RepliesReachControllersAndInputMgr()
    {
        var bridge = BootBridge();
        var ctrl = new GameObject("ctrl").AddComponent<RecordingController>();

        // The approval is queued before the send, and the following frame lets the reply arrive;
        // resultCode "0" here contrasts with "-1" when nothing was approved.
        AndroidMessageCenter.ApproveNextPayment("PAY-7");
        PluginInterface.SendMessageToPlugin("unity.pay", "1", "trade");
        Player.Frame();
        Assert.Equal("PAY-7", ctrl.Pay.payId);
        Assert.Equal("0", ctrl.Pay.resultCode);

        // A message is a name followed by caret-separated fields, so this sets the volume to 70.
        bridge.MessageFromPlugin("input.microphone^70");
        Assert.Equal(70f, ctrl.Microphone.mVolume);
        // de-DE uses a comma as its decimal separator, so reading 12.5 here shows the value is not
        // parsed with the current culture.
        TestWorld.InCulture("de-DE", () => bridge.MessageFromPlugin("input.microphone^12.5"));
        Assert.Equal(12.5f, ctrl.Microphone.mVolume);

        // Four numeric fields; the last two are asserted as width 720 and height 1280.
        bridge.MessageFromPlugin("view.resize^0^0^720^1280");
        var input = Object.FindObjectOfType<InputMgr>();
        Assert.Equal(720, input.ViewWidth);
        Assert.Equal(1280, input.ViewHeight);
    }

    [Fact]
    public void J2_NativeBridge_UnknownMessageIgnored_NullPayDataKeepsPayIdZero()
    {
        var bridge = BootBridge();
        var ctrl = new GameObject("ctrl").AddComponent<RecordingController>();
        // A name with no handler must produce no controller call at all.
        bridge.MessageFromPlugin("data.nothing^1^2");
        Assert.Empty(ctrl.Calls);

        PluginInterface.SendMessageToPlugin("unity.pay", "1", "trade");
        Player.Frame();
        Assert.Equal("-1", ctrl.Pay.resultCode);
        Assert.Equal("0", ctrl.Pay.payId);
        // Even a reply whose JSON carries id "X" leaves payId at "0".
        bridge.MessageFromPlugin("data.pay^0^{\"response\":{\"id\":\"X\",\"state\":\"created\"}}");
        Assert.Equal("0", ctrl.Pay.payId);
    }

    [Fact]
    public void J3_TouchInput_TapDragPinchReachActiveControllersOnly()
    {
        new GameObject("input").AddComponent<InputMgr>();
        var active = new GameObject("active").AddComponent<RecordingController>();
        var disabled = new GameObject("disabled").AddComponent<RecordingController>();
        // The disabled controller gets all the same input but must record nothing, which is
        // checked at the end.
        disabled.enabled = false;

        TestWorld.Tap(new Vector2(100, 200));
        Assert.Equal(new[] { "begin", "click" }, active.Calls);
        Assert.Equal(new Vector2(100, 200), active.LastTap.mPosition);

        active.Calls.Clear();
        // A 300-pixel drag in 3 steps gives each move a delta of (100, 0).
        TestWorld.Drag(new Vector2(100, 100), new Vector2(400, 100), 3);
        Assert.Equal(new[] { "begin", "move", "move", "move", "end" }, active.Calls);
        Assert.All(active.Moves, m => Assert.Equal(new Vector2(100, 0), m.mDeltaPosition));
        Assert.Equal(new Vector2(400, 100), active.Ended.Last().mPosition);
        Assert.Equal(new Vector2(100, 100), active.Ended.First().mPosition);
        Assert.True(active.Ended.Last().mTimeStamp > active.Ended.First().mTimeStamp);

        active.Calls.Clear();
        // The finger distance goes from 100 to 200 in 2 steps, through 150. Each scale is relative
        // to the previous step: 150/100 = 1.5, then 200/150 ≈ 1.333.
        TestWorld.Pinch(new Vector2(500, 500), 100, 200, 2);
        Assert.Equal(new[] { "zoomBegin", "zoom", "zoom", "zoomEnd" }, active.Calls);
        Assert.Equal(1.5f, active.Scales[0], 3);
        Assert.Equal(200f / 150f, active.Scales[1], 3);

        Assert.Empty(disabled.Calls);
    }

    [Fact]
    public void J3_TouchInput_SlowOrFarReleaseIsNoTap_DestroyedControllerSkipped()
    {
        new GameObject("input").AddComponent<InputMgr>();
        var first = new GameObject("first").AddComponent<RecordingController>();
        var second = new GameObject("second").AddComponent<RecordingController>();

        Input.SetTouches(new Touch { position = new Vector2(10, 10), phase = TouchPhase.Began });
        Player.Frame();
        // Holding for one second before releasing 2 pixels away must yield begin and end but no
        // click.
        Player.Run(1f);
        Input.SetTouches(new Touch { position = new Vector2(12, 10), phase = TouchPhase.Ended });
        Player.Frame();
        Assert.Equal(new[] { "begin", "end" }, first.Calls);

        // The destroyed controller is skipped, and the tap still reaches the first controller.
        Object.DestroyImmediate(second.gameObject);
        TestWorld.Tap(new Vector2(10, 10));
        Assert.Equal("click", first.Calls.Last());
    }
}
