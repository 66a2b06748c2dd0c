/*
 * Turns gyro input off on start and makes the btnBack child load the Index scene.
 */
using qhUtil;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HistoryUIManager : MonoBehaviour
{
    private void Start()
    {
        Misc.EnableInputGyro(false);
        base.transform.Find("btnBack").GetComponent<Button>().onClick.AddListener(delegate
        {
            Misc.LoadScene("Index");
        });
    }

    private void Update()
    {
    }
}
