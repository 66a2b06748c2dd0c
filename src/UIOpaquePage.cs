/*
 * Fires the opaque-page event with this GameObject as sender: true on enable, false on disable.
 */
using UnityEngine;

public class UIOpaquePage : MonoBehaviour
{
    void OnEnable()
    {
        qhEvent.GlobalEvent.fire(qhEvent.ID.ui_full_opaque_activate, gameObject, true);
    }
    void OnDisable()
    {
        qhEvent.GlobalEvent.fire(qhEvent.ID.ui_full_opaque_activate, gameObject, false);
    }
}
