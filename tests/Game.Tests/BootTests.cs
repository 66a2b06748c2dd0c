/*
 * Drives the game through the Player frame loop to check boot routing, language switching, saved
 * character data and asset loading. The helpers build the first scene and run frames until the
 * active scene leaves "Main", or store a user and restart so the next boot reads it. Facts that
 * boot more than once call TestWorld.Reset between runs, and data that must outlive a run goes
 * through TestWorld.Restart. Messages to the native side are read back with TestWorld.Sent, and
 * server acknowledgements through TestWorld.Server.
 */
using System.Linq;
using dorlaTor;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
    /// <summary>
    /// The test fails here unless the active scene moves off "Main" within the limit passed to
    /// RunUntil; the name returned is the scene the boot routed to.
    /// </summary>
    static string BootToNextScene()
    {
        GamePlayer.FirstScene.Build();
        Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name != "Main", 10f));
        return SceneManager.GetActiveScene().name;
    }

    static void StoreUser(int id, bool tutorialStarted)
    {
        var info = Singleton<CharInfo>.Instance;
        info.MarkEverUserInfo(JsonUtility.ToJson(new User { Id = id, UserName = "potter" }));
        // Progress is advanced only when tutorialStarted is false, so true leaves the stored user
        // at the start of the tutorial.
        if (!tutorialStarted) info.IncCurrentTutorialProgress();
        // One frame runs before the restart, the same order J5 uses before it reads its changes
        // back.
        Player.Frame();
        TestWorld.Restart();
    }

    [Fact]
    public void J1_Boot_WithoutStoredUser_GoesToWelcome()
    {
        var server = TestWorld.Server;
        // Acks are counted before the boot, so the check below demands exactly one new
        // "enter_game" ack whatever earlier ones exist.
        int acks = server.ClickAcks.Count(a => a.Event == "enter_game");
        Assert.Equal("Welcome", BootToNextScene());
        // The 0.1 s margin allows for the whole frames of 1/30 s that game time moves in.
        Assert.True(Time.time >= 5f - 0.1f, "splash and fade take 5 s");
        Assert.Single(TestWorld.Sent("unity.init"));
        Assert.Equal(acks + 1, server.ClickAcks.Count(a => a.Event == "enter_game"));
        Assert.NotNull(GameObject.Find("GameMain"));
    }

    [Fact]
    public void J1_Boot_StoredUserInTutorial_GoesToOrder_ElseIndex()
    {
        // Traced cases: id 5 without the increment gives "Order", id 5 with it gives "Index", and
        // id 0 gives "Welcome" even with the tutorial not advanced.
        StoreUser(5, tutorialStarted: true);
        Assert.Equal("Order", BootToNextScene());
        TestWorld.Reset();
        StoreUser(5, tutorialStarted: false);
        Assert.Equal("Index", BootToNextScene());
        TestWorld.Reset();
        StoreUser(0, tutorialStarted: true);
        Assert.Equal("Welcome", BootToNextScene());
    }

    [Fact]
    public void J1_Boot_ChannelPicksStartImage()
    {
        // The channel is set before Build and cleared in finally, so later facts boot without it
        // even if an assertion throws.
        System.Environment.SetEnvironmentVariable("UMENG_CHANNEL", "yc-xiaomi");
        try
        {
            GamePlayer.FirstScene.Build();
            Player.Frame();
            Assert.Equal("StartPage_xiaomi", TestWorld.Find<Image>("Splash/imgStart").sprite.name);
        }
        finally { System.Environment.SetEnvironmentVariable("UMENG_CHANNEL", null); }
    }

    [Fact]
    public void J4_Languages_SwitchLangChangesTextsSavesAndTellsNative()
    {
        // The tables read the same under a device culture with a decimal comma.
        TestWorld.InCulture("de-DE", () => new GameObject("config").AddComponent<ConfigManager>());
        // This runs after InCulture returns, so only the table load happened under the
        // comma-decimal culture.
        Assert.Equal(0.08f, CF_INT_Base<CF_ModelShop_DataEntry>.Instance.getItem(1).high);
        var label = new GameObject("label", typeof(Text));
        // The object is inactive when MultiLangText is added, so its Awake and OnEnable wait until
        // SetActive(true), by which time LangItemId is already 177.
        label.SetActive(false);
        label.AddComponent<MultiLangText>().LangItemId = 177;
        label.SetActive(true);
        // This frame runs the Start that OnEnable queued.
        Player.Frame();

        Assert.True(LangManager.SwitchLang(LanguageID.English));
        Assert.Equal(CF_Language_Text.GetLangStr(177, LanguageID.English), label.GetComponent<Text>().text);
        Assert.Equal(LanguageID.English, Singleton<CharInfo>.Instance.LangID);
        Assert.Equal("English", TestWorld.Sent("unity.language").Last().p1);
        // Switching to the language already in use reports false.
        Assert.False(LangManager.SwitchLang(LanguageID.English));

        LangManager.SwitchLang(LanguageID.French);
        Assert.Equal(CF_Language_Text.GetLangStr(177, LanguageID.French), label.GetComponent<Text>().text);
        // This guards against the French and English strings being equal, which would let the
        // previous check pass without the text changing.
        Assert.NotEqual(CF_Language_Text.GetLangStr(177, LanguageID.English), label.GetComponent<Text>().text);
    }

    [Fact]
    public void J5_SaveData_WhatOneRunChangesTheNextReads()
    {
        var info = Singleton<CharInfo>.Instance;
        int gold = info.Gold;
        Assert.True(info.IncGold(250));
        // With 100 gold, 350 after the +250, a change of -1100 would leave -750; it is refused,
        // and the reload below expects the total still at gold + 250.
        Assert.False(info.IncGold(-(gold + 1000)));
        info.IncCurrentTutorialProgress();
        info.MarkModelBought(3);
        Player.Frame();

        TestWorld.Restart();
        var next = Singleton<CharInfo>.Instance;
        Assert.NotSame(info, next);
        Assert.Equal(gold + 250, next.Gold);
        // One increment moves a fresh tutorial value from 1 to 2.
        Assert.Equal(2, next.GetCurrentTutorial());
        Assert.True(next.IsModelBought(3));

        // A save file found empty starts fresh data.
        TestWorld.Restart();
        // The file is emptied after the restart and before the first access to Instance, so the
        // new CharInfo is the one that reads it.
        System.IO.File.WriteAllText(Application.persistentDataPath + "/char_info.json", "");
        Assert.Equal(1, Singleton<CharInfo>.Instance.GetCurrentTutorial());
    }

    [Fact]
    public void J6_AssetLoading_SyncAsyncAndCancel()
    {
        var mgr = Singleton<AssetMgr>.Instance;
        var table = mgr.LoadAsset<TextAsset>("Assets/Config/csv/model_shop.csv");
        Assert.Contains("ID", table.text);
        // A path with no asset behind it gives null, not an exception.
        Assert.Null(mgr.LoadAsset<TextAsset>("Assets/Config/csv/no_such_table.csv"));

        Object loaded = null;
        int frameLoaded = -1, cancelledCalls = 0;
        mgr.LoadAsset<TextAsset>("Assets/Config/csv/color.csv", o => { loaded = o; frameLoaded = Time.frameCount; });
        int cancelled = mgr.LoadAsset<TextAsset>("Assets/Config/csv/model_texture.csv", o => cancelledCalls++);
        int requested = Time.frameCount;
        Assert.True(mgr.CancelLoad(cancelled));
        // Still null right after the request: the callback is not run during the call to
        // LoadAsset.
        Assert.Null(loaded);
        Assert.True(TestWorld.RunUntil(() => loaded != null, 2f));
        Assert.True(frameLoaded > requested);
        Assert.Equal("color", loaded.name);
        // At 1/30 s a frame this is 30 frames, time for the cancelled load to have finished had
        // CancelLoad not stopped it.
        Player.Run(1f);
        Assert.Equal(0, cancelledCalls);

        int lost = 0;
        mgr.LoadAsset<TextAsset>("Assets/Config/csv/color.csv", o => lost++);
        // The scene load takes effect at the end of a frame while the load is still pending, and
        // its callback must then never run.
        SceneManager.LoadScene("Index");
        Player.Run(1f);
        Assert.Equal(0, lost);
    }
}
