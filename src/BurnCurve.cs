/*
 * Runs a timed firing round in which a temperature slider rises or falls with the sound level
 * passed in through injectMicrophone. Start wires the buttons and calls StartBurn, which resets
 * state and then starts the round either at once or after the hand tip is clicked. The round is
 * two coroutines: StartCountdown turns on isSampling and steps a three-second countdown, while
 * UpdateActualCurve advances samplingTime, decays the temperature and ends the round. Once
 * samplingTime passes 3 seconds, Update raises or lowers the slider from curDB. A successful round
 * then runs AfterSuccessOperation, which may roll a kiln failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BurnCurve : ModelController
{
	public Vector2 TempRange = new Vector2(0f, 1000f);
	public float TempInitValue = 300f;

	public float TempDownSpeed = 100f;
	public float TempIncreaseSpeed = 140f;

	public float BurnTime = 10f;
	public Text txtBurnTimer;

	public Slider tempBar;
	public Transform countdown;

	public GameObject burnUI;

	public GameObject finishUI;
	public GameObject failUI;

	public GameObject photoUI;

	public GameObject handUI;

	public GameObject btnBack;
	public GameObject burnBg;

	public GameObject btnPilaohu;

	public Sprite spPilaohuUp;
	public Sprite spPilaohudown;

	public dorlaTor.MultiLangSfx sfxAccident;

	private float samplingTime = 0f;
	/// <summary>
	/// StartBurn sets this to BurnTime + 3, so the firing phase lasts BurnTime after the three
	/// countdown seconds.
	/// </summary>
	private float maxSampleTime = 10f;

	private bool isSampling = false;

	/// <summary>
	/// The 3-second mark matches the three one-second countdown steps; temperature only moves after
	/// it.
	/// </summary>
	private bool isBurning
	{
		get { return samplingTime >= 3f; }
	}

	AudioClip audioMicrophone;

	public ColorMakeUtil maker;

	public ScreenShot screenShot;

	private float curDB;
	/// <summary>
	/// Temperature is divided by this to get the distortion strength, so a value of 500 gives
	/// 0.005.
	/// </summary>
	private const float cNoiseIndex = 100000;
	private DistortionScript noiseScript;
	private bool bStarted;

	void Start()
	{
		bStarted = true;
		UnityEngine.Random.InitState((int) Time.time);
		tempBar.minValue = TempRange.x;
		tempBar.maxValue = TempRange.y;

		noiseScript = Camera.main.GetComponent<DistortionScript>();
		handUI.GetComponent<Button>().onClick.AddListener(OnHandTipClick);
		failUI.transform.Find("btnRetry").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnBurnButtonClick);
		finishUI.transform.Find("btnFinish").GetComponent<UnityEngine.UI.Button>().onClick
			.AddListener(OnFinishButtonClick);
		photoUI.transform.Find("btnPhoto").GetComponent<UnityEngine.UI.Button>().onClick
			.AddListener(OnPhotoButtonClick);
		btnPilaohu.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnBtnPilaohuClick);
		StartBurn();
	}

	void Update()
	{
		if (!isSampling)
		{
			return;
		}

		// The value is read even before firing starts, so the distortion below still follows the
		// bar during the countdown.
		float value = tempBar.value;
		if (isBurning)
		{
			if (curDB > minDB)
			{
				// Above minDB the gain scales with curDB times 3 per second, so curDB 80 adds 240
				// per second.
				value += curDB * tempRaiseIndexer * Time.deltaTime;
			}
			else
			{
				// At or below minDB the factor is zero or negative, so curDB 40 with minDB 60
				// removes 60 per second.
				value += (curDB - minDB) * tempDownIndexer * Time.deltaTime;
			}

			value = Mathf.Clamp(value, tempBar.minValue, tempBar.maxValue);

			tempBar.value = value;
		}

		if (noiseScript != null && noiseScript.enabled)
		{
			noiseScript.DistortStrength = value / cNoiseIndex;
		}
	}

	void StartBurn()
	{
		sfxAccident.Stop();
		btnBack.SetActive(false);
		// This stops the countdown and curve coroutines of an earlier round, which would otherwise
		// keep advancing samplingTime.
		StopAllCoroutines();
		isSampling = false;
		samplingTime = 0;
		curDB = 0;
		tempBar.value = TempInitValue;
		txtBurnTimer.gameObject.SetActive(false);
		qhEvent.GlobalEvent.fire(qhEvent.ID.burn_start, gameObject, 0);
		maxSampleTime = BurnTime + 3;
		Debug.LogFormat("[unity] DrawCurve, StartBurn, maxSampleTime, {0}", maxSampleTime);
		audioMicrophone = qhUtil.Misc.EnableMicrophone();

		if (noiseScript != null)
		{
			noiseScript.DistortStrength = 0;
			noiseScript.enabled = true;
		}

		burnUI.SetActive(true);
		// On the first visit, the countdown waits until the hand tip is clicked; later visits
		// start it straight away.
		if (!Singleton<CharInfo>.Instance.EverEnteredBurn)
		{
			handUI.SetActive(true);
			Singleton<CharInfo>.Instance.MarkEnteredBurn();
		}
		else
		{
			OnHandTipClick();
		}
	}

	public float minDB = 60f; //分贝<=该值温度下降 ，分贝>该值升高
	private float tempRaiseIndexer = 3f;
	private float tempDownIndexer = 3f;

	void OnHandTipClick()
	{
		handUI.SetActive(false);
		txtBurnTimer.gameObject.SetActive(true);
		StartCoroutine(StartCountdown());
		StartCoroutine(UpdateActualCurve());
	}

	void AfterSuccessOperation()
	{
		bool bFail = false;
		maker.SetBurned();
		int texModelId = maker.GetCurrentColorID();
		maker.GlazeColorByModelTextureID(texModelId);
		// The tutorial path forces rule 48 and returns before the burn data and value are
		// recorded.
		if (UITutorial.EnteredFirstTutorial)
		{
			bFail = true;
			maker.KilnChange(48);
			sfxAccident.Play();
			return;
		}

		CF_ModelTexture_DataEntry entry;
		CF_INT_Base<CF_ModelTexture_DataEntry>.Instance.tryGetItem(texModelId, out entry);
		if (entry != null)
		{
			// The roll in 0–99 is matched against stacked bands, checking probability_5 first.
			// With re 10 and rd 20, a roll of 25 leaves 15 after subtracting re, which is below
			// rd, so fambe_4 applies. A roll past the summed bands leaves failureRuleId at 0, and
			// no kiln change follows.
			int rnd = UnityEngine.Random.Range(0, 100);
			int ra = entry.probability_1;
			int rb = entry.probability_2;
			int rc = entry.probability_3;
			int rd = entry.probability_4;
			int re = entry.probability_5;

			int failureRuleId = 0;
			if (rnd < re)
			{
				failureRuleId = entry.fambe_5;
			}
			else
			{
				rnd -= re;
				if (rnd < rd)
				{
					failureRuleId = entry.fambe_4;
				}
				else
				{
					rnd -= rd;
					if (rnd < rc)
					{
						failureRuleId = entry.fambe_3;
					}
					else
					{
						rnd -= rc;
						if (rnd < rb)
						{
							failureRuleId = entry.fambe_2;
						}
						else
						{
							rnd -= rb;
							if (rnd < ra)
							{
								failureRuleId = entry.fambe_1;
							}
						}
					}
				}
			}

			if (failureRuleId != 0)
			{
				bFail = true;
				maker.KilnChange(failureRuleId);
				sfxAccident.Play();
			}
		}

		Singleton<ValueCalculate>.Instance.SetBurnData(true, bFail);
		Singleton<ValueCalculate>.Instance.GetValueFromTex(maker.GetCurrentTexedData());
	}

	void OnFinishButtonClick()
	{
		finishUI.SetActive(false);
		photoUI.SetActive(true);
		burnBg.SetActive(false);
		qhEvent.GlobalEvent.fire(qhEvent.ID.makeprocess_changeturntable, null, true);
	}

	public void reset()
	{
		burnUI.SetActive(true);
		finishUI.SetActive(false);
		failUI.SetActive(false);
		photoUI.SetActive(false);
		// The bStarted check keeps StartBurn from running before Start has set up the listeners
		// and noiseScript.
		if (!isSampling && bStarted)
		{
			StartBurn();
		}
	}

	void OnBurnButtonClick()
	{
		MusicControl._instance.PauseUnFade();

		reset();
	}

	void OnPhotoButtonClick()
	{
		btnBack.SetActive(false);
		photoUI.SetActive(false);
		Singleton<CharInfo>.Instance.AddSellModelStatus();
		Singleton<CharInfo>.Instance.AddSoldModelTime();
		Singleton<CharInfo>.Instance.AddSoldModelMoney(Singleton<ValueCalculate>.Instance.GetFinalValue());
		maker.SerializeOut(0);
		screenShot.TakeAShot(maker);
	}

	void OnBtnPilaohuClick()
	{
		btnPilaohu.GetComponent<Image>().sprite = spPilaohudown;
		float dur = 0.25f;
		// Each press adds TempIncreaseSpeed times 0.25, which is 35 at the default, tweened over a
		// quarter second and only while burning.
		float increase = isBurning ? TempIncreaseSpeed * dur : 0f;

		DOTween.To(value =>
		{
			tempBar.value = Mathf.Clamp(value, tempBar.minValue, tempBar.maxValue);
		}, tempBar.value, tempBar.value + increase, dur).SetEase(Ease.OutQuad).OnComplete(() =>
		{
			btnPilaohu.GetComponent<Image>().sprite = spPilaohuUp;
		});
	}

	public override void injectMicrophone(WB_Microphone t)
	{
		// The latest volume is kept here and read by Update every frame.
		curDB = t.mVolume;
	}

	IEnumerator UpdateActualCurve()
	{
		bool bBurnFailed = false;
		while (true)
		{
			UpdateBurnTimer();
			samplingTime += Time.deltaTime;
			// Running out of time without reaching the top counts as a failure.
			if (samplingTime >= maxSampleTime)
			{
				bBurnFailed = true;
				break;
			}

			if (isBurning)
			{
				float sampleData = tempBar.value;
				// Falling to the minimum fails the round after a 0.3-second pause.
				if (sampleData == tempBar.minValue)
				{
					bBurnFailed = true;
					yield return new WaitForSeconds(0.3f);
					break;
				}

				// StartCountdown sets isSampling before this coroutine first runs, so 0.95 applies
				// here. With a range of 0–1000, reaching 950 succeeds.
				float threshhold = isSampling ? 0.95f : 0.98f;
				if (sampleData >= tempBar.maxValue * threshhold)
				{
					break;
				}

				// This steady decay of 100 per second works against the gain from Update, so the
				// sound has to stay loud to climb.
				sampleData -= TempDownSpeed * Time.deltaTime;
				sampleData = Mathf.Max(tempBar.minValue, sampleData);
				tempBar.value = sampleData;
			}

			yield return null;
		}

		// Clearing isSampling stops Update from changing the temperature after the round ends.
		isSampling = false;
		qhEvent.GlobalEvent.fire(qhEvent.ID.EVT_BurnCurveSampleFinish, gameObject, bBurnFailed);
		qhUtil.Misc.DisableMicrophone();
		if (noiseScript != null)
		{
			noiseScript.enabled = false;
		}
		btnBack.SetActive(true);
		burnUI.SetActive(false);
		if (!bBurnFailed)
		{
			StatisticsUtils.GLogSuccessMakeStove(this);
			finishUI.SetActive(true);
			AfterSuccessOperation();
		}
		else
		{
			failUI.SetActive(true);
		}
		MusicControl._instance.Play();
		MusicControl._instance.UnPause();
	}

	IEnumerator StartCountdown()
	{
		isSampling = true;
		// Children 2, 1 and 0 are each shown for one second in that order.
		countdown.GetChild(2).gameObject.SetActive(true);
		yield return new WaitForSeconds(1);
		countdown.GetChild(2).gameObject.SetActive(false);
		countdown.GetChild(1).gameObject.SetActive(true);
		yield return new WaitForSeconds(1);
		countdown.GetChild(1).gameObject.SetActive(false);
		countdown.GetChild(0).gameObject.SetActive(true);
		yield return new WaitForSeconds(1);
		countdown.GetChild(0).gameObject.SetActive(false);
		qhEvent.GlobalEvent.fire(qhEvent.ID.burn_countdown_end, gameObject, 0);
	}

	void UpdateBurnTimer()
	{
		// Before the countdown ends the full BurnTime is shown; with BurnTime 10 and samplingTime
		// 7, the display reads 06.00.
		float tmr = samplingTime - 3.0f;
		float dur = BurnTime;
		string str = string.Empty;
		if (tmr < 0)
		{
			str = string.Format("{0:00.00}", dur);
		}
		else if (tmr < dur)
		{
			str = string.Format("{0:00.00}", dur - tmr);
		}
		else
		{
			str = "00.00";
		}
		// The 00.00 format gives at least two integer digits, so "10.00" becomes
		// "10</size><size=80>.00", and the fraction is drawn smaller.
		str = str.Insert(2, "</size><size=80>");
		txtBurnTimer.text = "<size=100>" + str + "</size>";

		txtBurnTimer.gameObject.SetActive(isBurning);
	}
}
