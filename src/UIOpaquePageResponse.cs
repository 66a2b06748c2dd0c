/*
 * Counts active opaque pages by sender. When the first one activates, it disables the listed
 * cameras and deactivates the listed objects; when the last one deactivates, it turns them all
 * back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOpaquePageResponse : MonoBehaviour
{
    public Camera[] CameraList;
    public GameObject[] ObjectList;
	/// <summary>
	/// Keyed by sender, so repeated activations from one page are counted once.
	/// </summary>
	private Dictionary<object, bool> ReqList = new Dictionary<object, bool>(5);

	void Awake()
	{
		qhEvent.GlobalEvent.subscribe<bool>(qhEvent.ID.ui_full_opaque_activate, onOpaquePageActivate);
	}

	void OnDestroy()
	{
		qhEvent.GlobalEvent.unsubscribe<bool>(qhEvent.ID.ui_full_opaque_activate, onOpaquePageActivate);
	}

    private bool onOpaquePageActivate(object sender, bool e)
    {
        bool? shouldOpaque = null;
        if (e)
        {
            // Checked before adding, so only the change from zero to one hides the scene.
            if (ReqList.Count == 0)
                shouldOpaque = e;
            ReqList[sender] = e;
        }
        else
        {
            ReqList.Remove(sender);
            // Removing an unknown sender from an empty set also reaches zero and re-enables
            // everything.
            if (ReqList.Count == 0)
                shouldOpaque = e;
        }

        if (shouldOpaque != null)
        {
            var enableScene = !shouldOpaque.Value;
            for (int i = 0; i < CameraList.Length; i++)
            {
                CameraList[i].enabled = enableScene;
            }
            for (int i = 0; i < ObjectList.Length; i++)
            {
                ObjectList[i].SetActive(enableScene);
            }
        }

        return true;
    }
}
