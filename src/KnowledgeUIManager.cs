/*
 * Runs the knowledge scene's UI: a main panel with back, previous and next buttons, and a model
 * panel with four part toggles, switched by the free-mode event. It talks to the model display
 * only through GlobalEvent. Buttons fire last, next and activate events, and toggle changes fire
 * the current part selection as a bool array. Subscriptions set the title and description, toggle
 * visibility, the help image and the panel mode. Every subscription made in Awake is removed in
 * OnDestroy with the same handler.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using dorlaTor;
using qhEvent;

public class KnowledgeUIManager : MonoBehaviour
{
    public GameObject panelMain;
    public GameObject panelModel;

    public MultiLangImage imageTitle;
    public MultiLangText textDesc;


    /// <summary>
    /// Set while resetLayoutButton clears the toggles, so the onValueChanged calls this causes do
    /// not each fire a layout event.
    /// </summary>
    bool isReset;

    // ------------------------------------------
    void Awake()
    {
        panelMain.SetActive(true);
        panelModel.SetActive(false);

        setupSettingMain();

        // The guide image shows until the user has entered the knowledge view once;
        // onLayoutButtonVisible records that entry.
        if (!Singleton<CharInfo>.Instance.EverEnteredKnowledge)
        {
            //新手引导
            var btnHelp = transform.Find("imgGuide");
            btnHelp.gameObject.SetActive(true);
        }

        // 监听新东西
        GlobalEvent.subscribe<KnowledgeModelInfo.Node>(ID.display_model_change, onKnowledgeModelChanged);
        GlobalEvent.subscribe<bool>(ID.display_model_freemode, onFreeOpMode);
        GlobalEvent.subscribe<bool[]>(ID.display_model_layout_types, onLayoutButtonVisible);
        GlobalEvent.subscribe<bool>(ID.display_model_hide_helpimg, onHideHelpImg);
    }

    void OnDestroy()
    {
        // 强制取消监听新东西
        GlobalEvent.unsubscribe<KnowledgeModelInfo.Node>(ID.display_model_change, onKnowledgeModelChanged);
        GlobalEvent.unsubscribe<bool>(ID.display_model_freemode, onFreeOpMode);
        GlobalEvent.unsubscribe<bool[]>(ID.display_model_layout_types, onLayoutButtonVisible);
        GlobalEvent.unsubscribe<bool>(ID.display_model_hide_helpimg, onHideHelpImg);
    }

    void setupSettingMain()
    {
        Transform mainTrans = panelMain.transform;
        Transform characterTrans = panelModel.transform;

        mainTrans.Find("btnBack").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The display is deactivated before the index scene loads.
            GlobalEvent.fire(ID.display_model_activate, this, false);
            qhUtil.Misc.LoadScene("index");
        });

        mainTrans.Find("btnLeft").GetComponent<Button>().onClick.AddListener(() =>
        {
            GlobalEvent.fire<object>(ID.display_model_last, this, null);
        });

        mainTrans.Find("btnRight").GetComponent<Button>().onClick.AddListener(() =>
        {
            GlobalEvent.fire<object>(ID.display_model_next, this, null);
        });

        // Each of the four toggles reports the full selection through sendToggleState rather than
        // its own value.
        characterTrans.Find("toggleTai").GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            sendToggleState();
        });

        characterTrans.Find("toggleCaiSh").GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            sendToggleState();
        });

        characterTrans.Find("toggleYou").GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            sendToggleState();
        });

        characterTrans.Find("toggleCaiXia").GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            sendToggleState();
        });
    }

    // -----------------------------------
    // 事件通知
    // -----------------------------------

    // 设置按钮组显隐
    bool onLayoutButtonVisible(System.Object sender, bool[] e)
    {
        // 标记用户已经知道操作方法
        Singleton<CharInfo>.Instance.MarkEnteredKnowledge();

        Transform charTrans = panelModel.transform;
        // e needs at least four entries, in the order tai, caixia, you, caish; sendToggleState
        // builds its array in the same order.
        charTrans.Find("toggleTai").gameObject.SetActive(e[0]);
        charTrans.Find("toggleCaiXia").gameObject.SetActive(e[1]);
        charTrans.Find("toggleYou").gameObject.SetActive(e[2]);
        charTrans.Find("toggleCaiSh").gameObject.SetActive(e[3]);
        return true;
    }

    bool onHideHelpImg(System.Object sender, bool h)
    {
        //新手引导
        var btnHelp = this.transform.Find("imgGuide");
        btnHelp.gameObject.SetActive(false);

        return false;
    }

    // 观察者状观察者更新按钮
    void sendToggleState()
    {
        if (isReset)
        {
            return;
        }

        Transform charTrans = panelModel.transform;
        Toggle[] toggles = {
            charTrans.Find("toggleTai").GetComponent<Toggle>(),
            charTrans.Find("toggleCaiXia").GetComponent<Toggle>(),
            charTrans.Find("toggleYou").GetComponent<Toggle>(),
            charTrans.Find("toggleCaiSh").GetComponent<Toggle>()
        };
        // A hidden toggle counts as off even if isOn is still set, because IsActive is false for
        // an inactive object.
        bool[] buttons = {
            toggles[0].IsActive() && toggles[0].isOn,
            toggles[1].IsActive() && toggles[1].isOn,
            toggles[2].IsActive() && toggles[2].isOn,
            toggles[3].IsActive() && toggles[3].isOn
        };


        GlobalEvent.fire(ID.display_model_layout_toggle, this, buttons);
    }

    // 重置按钮选项
    bool resetLayoutButton()
    {
        isReset = true;

        Transform characterTrans = panelModel.transform;
        Toggle toggle_tai = characterTrans.Find("toggleTai").GetComponent<Toggle>();
        Toggle toggle_caish = characterTrans.Find("toggleCaiSh").GetComponent<Toggle>();
        Toggle toggle_you = characterTrans.Find("toggleYou").GetComponent<Toggle>();
        Toggle toggle_caixia = characterTrans.Find("toggleCaiXia").GetComponent<Toggle>();
        // Each isOn change invokes onValueChanged, which the isReset flag turns into a no-op, so
        // the reset fires no layout event.
        toggle_tai.isOn = false;
        toggle_caish.isOn = false;
        toggle_you.isOn = false;
        toggle_caixia.isOn = false;

        isReset = false;
        return true;
    }


    // -----------------------------------
    // 事件监听
    // -----------------------------------
    // 知识模块信息变化
    bool onKnowledgeModelChanged(object sender, KnowledgeModelInfo.Node e)
    {
        // Title image and description text take the ids of the new node.
        imageTitle.setId(e.titleId);
        textDesc.setId(e.descId);
        return true;
    }

    // 模型浏览模式
    bool onFreeOpMode(object sender, bool e)
    {
        panelMain.SetActive(!e);
        panelModel.SetActive(e);
        // Leaving free mode clears the part toggles, so the next entry starts with none selected.
        if (!e)
        {
            resetLayoutButton();
        }
        return true;
    }
}
