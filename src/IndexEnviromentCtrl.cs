/*
 * Pauses this object's RotateYAxis spin while free-operation mode is on and resumes it when the
 * mode ends, in response to the free-mode event.
 */
using DG.Tweening;
using UnityEngine;
using qhEvent;
using qhUtil;

public class IndexEnviromentCtrl : MonoBehaviour
{
    void Start()
    {
        GlobalEvent.subscribe<bool>(ID.display_model_freemode, onFreeOpMode);
    }

    void OnDestroy()
    {
        GlobalEvent.unsubscribe<bool>(ID.display_model_freemode, onFreeOpMode);
    }



    bool onFreeOpMode(object sender, bool e)
    {
        GetComponent<RotateYAxis>().EnableRotate(!e);
        return true;
    }



}
