using UnityEngine;

public class UIOpaquePage : MonoBehaviour
{
    void OnEnable()
    {
        qhEvent.GlobalEvent.fire(1001, gameObject, true);
    }
    void OnDisable()
    {
        qhEvent.GlobalEvent.fire(1001, gameObject, false);
    }
}
