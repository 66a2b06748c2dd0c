/*
 * Each frame while enabled, this reads the gyroscope attitude and finds how much it changed since
 * the last frame. It uses that change to shift a UI camera within fixed bounds and to orbit this
 * object around a target about the world X axis. StartGyro must run first, because it supplies the
 * target and camera that Update dereferences and records the baseline attitude. Update overwrites
 * that baseline at its end, so every frame works on a per-frame delta. StopGyro disables the gyro
 * and halts the updates.
 */
using UnityEngine;

public class CameraGyroController : MonoBehaviour
{
    //低通滤波的额系数  过滤突兀的参数
    private float lowPassFilterFactor = 0.2f;

    private float mRotateXMin;
    private float mRotateXMax = 22f;
    private float mRotateYMax = 10;
    private float mRotateYMin = 350;

    public float mInputX;
    public float mInputY;

    public bool gyroEnable;
    public Vector3 firstRotation;

    public GameObject lookAtWhere;//看向哪个物体
    public Camera backUICamera;

	// Use this for initialization
	void Start ()
	{
        // Gyro samples are requested every 0.1 seconds.
        Input.gyro.updateInterval = 0.1f;
	}

    // Update is called once per frame
    void Update() 
    {
        if (gyroEnable==false)
        {
            return;
        }

        Vector3 rotation = Input.gyro.attitude.eulerAngles;


        // Because firstRotation is refreshed at the end of each Update, this is the change since
        // the previous frame, not since StartGyro.
        rotation -= firstRotation;

        // Wraps a raw angle difference crossing 0/360. Example: 359 minus 1 gives 358, folded to
        // -2.
        if (rotation.x > 180)
        {
            rotation.x = rotation.x - 360;
        }
        if (rotation.y > 180)
        {
            rotation.y = rotation.y - 360;
        }

        // Differences below -180 fold the other way: 1 minus 359 gives -358, which becomes 2.
        if (rotation.x<-180)
        {
            rotation.x = 360 + rotation.x;
        }

        if (rotation.y < -180)
        {
            rotation.y = 360 + rotation.y;
        }

        // Dividing by 5 damps the motion, so a 10 degree swing becomes 2.
        rotation /= 5f;

        rotation.z = 0f;


        Vector3 oldUICameraPosition = backUICamera.transform.position;
        // The x delta moves the UI camera sideways at one sixth, and the y delta moves it
        // vertically at one twelfth. For example, rotation.x of 3 shifts it by 0.5.
        oldUICameraPosition.x += rotation.x/6;
        oldUICameraPosition.y += rotation.y /12;

        oldUICameraPosition.x = Mathf.Clamp(oldUICameraPosition.x, -1.5f, 1.5f);
        oldUICameraPosition.y = Mathf.Clamp(oldUICameraPosition.y, -3f, 3f);

        // Orbiting is unrestricted while the pitch lies in [0,18] or [355,360). Outside that
        // window, only negative angles are applied for pitches between 18 and 180, and only
        // positive ones for pitches between 180 and 355.
        if (transform.rotation.eulerAngles.x<=18||transform.rotation.eulerAngles.x>=355f)
        {
            transform.RotateAround(lookAtWhere.transform.position, Vector3.right, rotation.y);
        }
        else {
            if (transform.rotation.eulerAngles.x>18&& transform.rotation.eulerAngles.x<180&& rotation.y<0) {
                transform.RotateAround(lookAtWhere.transform.position, Vector3.right, rotation.y);
            } else if (transform.rotation.eulerAngles.x > 180 && transform.rotation.eulerAngles.x < 355 && rotation.y > 0)
            {
                transform.RotateAround(lookAtWhere.transform.position, Vector3.right, rotation.y);
            }
        }

        backUICamera.transform.position = oldUICameraPosition;
        
        // Re-baselines so the next frame measures only new motion.
        firstRotation = Input.gyro.attitude.eulerAngles;
    }

    public void StartGyro(GameObject lookAtWhereObject, Camera backUICameraObject)
    {
        Debug.Log("Start gyro-----------------------------------");         
        Input.gyro.enabled = true;
        // Capturing the attitude here makes the first Update see a near-zero delta instead of the
        // device's absolute orientation.
        firstRotation = Input.gyro.attitude.eulerAngles;
        gyroEnable = true;
        lookAtWhere = lookAtWhereObject;
        backUICamera = backUICameraObject;
    }

    public void StopGyro()
    {
        Debug.Log("Stop gyro-----------------------------------");
        Input.gyro.enabled = false;
        gyroEnable = false;
    }
}
