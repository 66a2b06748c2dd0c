/*
 * Switches the scene between the lapei model and the color-making view on two global events.
 * Entering activates the color-make objects, hides the lapei model, enables ColorMakeUIManager
 * touch and builds the decal meshes from the lapei maker's serialized mesh. Leaving collapses the
 * panels, hides those objects and turns touch off.
 */
using UnityEngine;
using qhEvent;

public class LapeiDecalControl : MonoBehaviour {

	public GameObject colorMakePanel;
	public GameObject colorMakeUI;
	public GameObject colorMakeModel;

	public GameObject mLapeiModel;
	public MeshMaker mLapeiMaker;
	public MeshBase mDecalMaker;
	public MeshTiledDecal meshTiledDecal;

	public ColorMakeUtil colorMakeUtil;
	public ColorMakeUIManager colorMakeUIManager;
	
	// Use this for initialization
	void Start () {

		GlobalEvent.subscribe<int>(ID.makeprocess_LapeiToDecal, LapeiGotoDecal);
		GlobalEvent.subscribe<int> (ID.makeprocess_LeaveDecal, LeaveDecal);
	}

	void OnDestroy()
	{
		GlobalEvent.unsubscribe<int>(ID.makeprocess_LapeiToDecal, LapeiGotoDecal);
		GlobalEvent.unsubscribe<int> (ID.makeprocess_LeaveDecal, LeaveDecal);
	}

	bool LapeiGotoDecal(object sender, int code)
	{
		colorMakePanel.SetActive (true);
		colorMakeUI.SetActive (true);
		colorMakeModel.SetActive (true);
		mLapeiModel.SetActive (false);

		colorMakeUIManager.isTouchEnable = true;

		SetDecalModel ();

		return true;
	}

	bool LeaveDecal(object sender, int code)
	{
		HideScrollPanel ();
		
		colorMakePanel.SetActive (false);
		colorMakeUI.SetActive (false);
		colorMakeModel.SetActive (false);

		colorMakeUIManager.isTouchEnable = false;
		return true;
	}

	void SetDecalModel()
	{
		// One serialized mesh feeds both decal builders and the value calculation; ColorMakeUtil
		// is initialized last, once the decal maker holds that mesh.
		SimpleManualMeshData data = mLapeiMaker.SerializeOut (0);
		meshTiledDecal.createFromSimpleMesh (data);
		mDecalMaker.createFromSimpleMesh (data);

		Singleton<ValueCalculate>.Instance.GetValueFromSimple (data);

		colorMakeUtil.InitColorMakeUtil (mDecalMaker);

		HideScrollPanel ();
	}

	void HideScrollPanel()
	{
		// State 0 is the same collapse index ColorMakeUIManager fires from HideAllPanel.
		GlobalEvent.fire (ID.makeprocess_changepanelstate, null, 0);
	}
}
