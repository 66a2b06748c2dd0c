/*
 * While isRecording is set, simulates microphone levels from the keyboard and sends each value to
 * the plugin message center. Pressing M starts the level at 40. Holding B with M raises it by one
 * per frame, and otherwise it falls by one per frame toward 0.
 */
using UnityEngine;

public class InteractTest : MonoBehaviour
{
    public static bool isRecording = false;
    float db;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(isRecording)
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                db = 40;
            }
            if (Input.GetKey(KeyCode.M))
            {
                if(Input.GetKey(KeyCode.B))
                {
                    db++;
                }
                else
                {
                    if (db > 0) db--;
                }

                Singleton<PluginInterface>.Instance.MessageCenter.MessageFromPlugin("input.microphone^" + db);
            }
        }
    }
}
