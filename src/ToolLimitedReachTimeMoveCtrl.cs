using UnityEngine;
using qhInput;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 持续向下拖动进行穿刺
/// </summary>
public class ToolLimitedReachTimeMoveCtrl : ModelController {

	/// <summary>
	/// Y轴误差值
	/// </summary>
	private const float cTolerance = 0.2f;
	/// <summary>
	/// 粒子特效最少显示时间
	/// </summary>
	private const float cMinAnimTime = 1f;
	/// <summary>
	/// 单次拖拽是否进行上下运动的判定值
	/// </summary>
	private const float cMoveJudgeParam = 60f;
	/// <summary>
	/// 移动速度(只针对上下移动)
	/// </summary>
	private const float cMoveSpeed = 30f;

	/// <summary>
	/// 穿刺结束时间
	/// </summary>
	public float finishTime;
	/// <summary>
	/// Y轴最大值
	/// </summary>
	public float maxPos;
	/// <summary>
	/// Y轴最小值
	/// </summary>
	public float minPos;
	/// <summary>
	/// 会移动相应距离的物体
	/// </summary>
	public Transform movTrans;
	/// <summary>
	/// 显示穿刺物和剩余穿刺时间的进度条
	/// </summary>
	public Slider progressBar;
	/// <summary>
	/// 穿刺后更换的旧模型
	/// </summary>
	public GameObject lastModel;
	/// <summary>
	/// 穿刺后更换的新模型
	/// </summary>
	public GameObject nextModel;
	/// <summary>
	/// 穿刺动画开始播放的位置
	/// </summary>
	public float animStartPos;
	/// <summary>
	/// 穿刺动画结束播放的位置
	/// </summary>
	public float animEndPos;
	/// <summary>
	/// 穿刺动画
	/// </summary>
	public ParticleSystem anim;
	/// <summary>
	/// 进行穿刺的过程中播放的声音
	/// </summary>
	public AudioSource startVoice;
	/// <summary>
	/// 穿刺结束动画时播放的音效
	/// </summary>
	public AudioSource endVoice;
	/// <summary>
	/// 小游戏完成后播放的语音
	/// </summary>
	public AudioSource doneVoice;
	/// <summary>
	/// 穿刺累计时间
	/// </summary>
	private float curTime;
	/// <summary>
	/// 记录控制状态(0无 1按下 2拖动 3松手)
	/// </summary>
	private int state;
	/// <summary>
	/// 更换模型的标记值,防止更换另一个模型失效
	/// </summary>
	private bool isChanged;
	/// <summary>
	/// 是否在播放穿刺动画
	/// </summary>
	private bool isPlaying;
	/// <summary>
	/// 穿刺动画开始的时间
	/// </summary>
	private float animStartTime;
	/// <summary>
	/// 用于区分进入和离开动画播放区域分别只播放一次音效(穿刺摸持续播放)
	/// </summary>
	private bool isEndVoicePlayed;
	/// <summary>
	/// 用于区分进入和离开动画播放区域分别只播放一次音效
	/// </summary>
	private bool isStartVoicePlayed;

	/// <summary>
	/// 初始化
	/// </summary>
	private void OnEnable() {
		curTime = 0;
		animStartTime = 0;
		state = 0;
		isChanged = false;
		isPlaying = false;
		isEndVoicePlayed = false;
		isStartVoicePlayed = false;
		if(nextModel != null) {
			nextModel.SetActive(false);
		}
	}

	/// <summary>
	/// Unlike the stab controller, this one finishes on accumulated time held at the bottom rather
	/// than on a count of stabs.
	/// </summary>
	private void Update() {
		//进行穿刺
		if(state == 1) {
			UpdatePos(movTrans.localPosition.y - cMoveSpeed * Time.deltaTime);
		}
		//回归
		if(state == 3) {
			// The else means no time accumulates while returning in state 3. State 1 both moves
			// and accumulates in the same frame.
			UpdatePos(movTrans.localPosition.y + cMoveSpeed * Time.deltaTime);
		}
		//穿刺情况的累积
		else if(state == 1 || state == 2) {
			// The bottom counts as reached within cTolerance (0.2) of minPos.
			if((movTrans.localPosition.y - minPos) <= cTolerance) {
				curTime += Time.deltaTime;
				//更新进度条
				progressBar.value = curTime / finishTime;
				if(curTime >= finishTime) {
					//播放语音
					if(doneVoice != null) {
						doneVoice.Play();
					}
					this.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Raises the press down event.
	/// </summary>
	public override void injectTouchBegin(qhInput.ArgTouch t) {
		if(this.enabled) {
			state = 1;
		}
	}
	/// <summary>
	/// Raises the drag event.
	/// </summary>
	public override void injectTouchMove(qhInput.ArgTouch t) {
		if(this.enabled) {
			if(state == 1) {
				if(Mathf.Abs(t.mDeltaPosition.y) > cMoveJudgeParam) {
					state = 2;
				}
			}
			if(state == 2) {
				//获取屏幕空间点(点的X和Y对应屏幕上的X和Y,Z轴为相机到物体的距离)
				Vector3 screenSpace = Camera.main.WorldToScreenPoint(movTrans.localPosition);
				//屏幕空间偏移量转世界空间坐标
				float angle = Vector3.Angle(Camera.main.transform.up, movTrans.up) * Mathf.PI / 180;
				// Same cosine compensation for a tilted tool as in the stab controller. It grows
				// without bound as the angle nears 90 degrees.
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenSpace + new Vector3(0, -t.mDeltaPosition.y, 0) / Mathf.Cos(angle));

				//获取Y轴坐标
				float newY = worldPos.y;
				//更改Y轴
				UpdatePos(newY);
			}
		}
	}
	/// <summary>
	/// Raises the press up event.
	/// </summary>
	public override void injectTouchEnd(List<ArgTouch> tl) {
		if(this.enabled) {
			state = 3;
		}
	}
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public override void injectClick(qhInput.ArgTap t) {
		if(this.enabled) {
			state = 3;
		}
	}
	private void UpdatePos(float pos) {
		//判断是否达到目标位置
		if(pos <= minPos) {
			pos = minPos;
			//更换模型
			if(!isChanged) {
				isChanged = true;
				if(lastModel != null) {
					lastModel.SetActive(false);
				}
				if(nextModel != null) {
					nextModel.SetActive(true);
				}
			}
		}
		//判断是否达到最大值
		if(pos > maxPos) {
			pos = maxPos;
		}
		movTrans.localPosition = new Vector3(movTrans.localPosition.x, pos, movTrans.localPosition.z);
		//播放特效
		if(anim != null) {
			//判断是否该停止播放特效
			if(isPlaying) {
				if(pos < animStartPos || pos > animEndPos) {
					if(Time.time - animStartTime >= cMinAnimTime) {
						anim.Stop();
					}
					else {
						// Holds the particle effect for at least cMinAnimTime before stopping it.
						StartCoroutine(StopAnim(animStartTime + cMinAnimTime - Time.time));
					}
					isPlaying = false;
				}
			}
			//判断是否该播放特效
			if(!isPlaying) {
				if(pos >= animStartPos && pos <= animEndPos) {
					StopAllCoroutines();
					anim.Play();
					animStartTime = Time.time;
					isPlaying = true;
				}
			}
		}
		//播放穿刺结束音效
		if(endVoice != null) {
			if(!isEndVoicePlayed && pos > animStartPos) {
				isEndVoicePlayed = true;
				endVoice.Play();
			}
			else if(pos <= animStartPos && isEndVoicePlayed) {
				isEndVoicePlayed = false;
			}
		}
		//播放穿刺开始音效
		if(startVoice != null) {
			if(!isStartVoicePlayed && pos < animEndPos) {
				isStartVoicePlayed = true;
				startVoice.Play();
			}
			else if(pos >= animEndPos && isStartVoicePlayed) {
				isStartVoicePlayed = false;
			}
		}
	}
	/// <summary>
	/// StopAnim function
	/// </summary>
	private IEnumerator StopAnim(float time) {
		yield return new WaitForSeconds(time);
		anim.Stop();
	}
}
