/*
 * Floating coin-cost indicator: StartIncMoney picks a sprite and starts playback, then Update
 * raises and fades the image each frame and destroys the object after mMaxTime seconds.
 */
using UnityEngine;

public class IncGoldControl : MonoBehaviour {

	float mTime = 0;
	public float mMaxTime = 1;

	public float mMoveHeight = 0.2f;

    float mHeightInScreen;

	UnityEngine.UI.Image mImage;

    public Sprite mIncMoneyFive;
    public Sprite mIncMoneyOne;
	void Awake()
	{
        // Rise speed per second, e.g. 0.2 × 1080 = 216 pixels.
        mHeightInScreen = Screen.height * mMoveHeight;
		mImage = GetComponent<UnityEngine.UI.Image> ();
	}
	
    private bool _playing = false;
	void Update () 
	{
        if (_playing)
        {
            float deltaTime = Time.deltaTime;

            mTime += deltaTime;

            transform.localPosition += new Vector3(0, deltaTime * mHeightInScreen, 0);

            Color cr = mImage.color;
            // Alpha falls from 1 to 0 over mMaxTime.
            cr.a = 1 - mTime / mMaxTime;
            mImage.color = cr;

            // Destroyed on the frame alpha reaches zero or below.
            if (mTime >= mMaxTime)
            {
                GameObject.DestroyImmediate(gameObject);
            }
        }
	}

    public void StartIncMoney(int money = 5)
    {
        // 1 shows the one-coin sprite; 5 and any other amount show the five-coin sprite.
        if (money == 5)
        {
            mImage.sprite = mIncMoneyFive;
        }
        else if (money == 1)
        {
            mImage.sprite = mIncMoneyOne;
        }
        else
        {
            mImage.sprite = mIncMoneyFive;
        }
        _playing = true;
    }
}
