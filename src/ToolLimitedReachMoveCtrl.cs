using UnityEngine;
using qhInput;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 上下拖动进行穿刺
/// </summary>
public class ToolLimitedReachMoveCtrl : ModelController {

	/// <summary>
	/// 离开穿刺状态的死区距离(超过最小位置这个值才算离开)
	/// </summary>
	private const float cMinMove = 5f;
	/// <summary>
	/// 粒子特效最少显示时间
	/// </summary>
	private const float cMinAnimTime = 1f;
	/// <summary>
	/// 单次拖拽进入猛刺的判定值
	/// </summary>
	private const float cMoveJudgeParam = 60f;
	/// <summary>
	/// 上下移动时的速度
	/// </summary>
	private const float cMoveSpeed = 30f;

	/// <summary>
	/// 穿刺的最少次数(一点是一次)
	/// </summary>
	public int finishTimes;
	/// <summary>
	/// 针最大的Y轴值
	/// </summary>
	public float maxPos;
	/// <summary>
	/// 最小的Y轴值
	/// </summary>
	public float minPos;
	/// <summary>
	/// 针下倾时的欧拉角
	/// </summary>
	public Vector3 bottomRot;
	/// <summary>
	/// 通过拖动控制Y轴的目标
	/// </summary>
	public Transform movTrans;
	/// <summary>
	/// 由于穿刺次数而逐渐淡出的显示<para></para>
	/// (实际透明度就是设置穿刺进度)
	/// </summary>
	public SpriteRenderer fadeSprite;
	/// <summary>
	/// 由于穿刺次数而逐渐显示的淡出<para></para>
	/// (实际透明度就是设置穿刺进度)
	/// </summary>
	public SpriteRenderer showSprite;
	/// <summary>
	/// 最少穿刺位置(小于这个值播放动画)
	/// </summary>
	public float animStartPos;
	/// <summary>
	/// 最大穿刺位置(大于这个值播放动画)
	/// </summary>
	public float animEndPos;
	/// <summary>
	/// 穿刺动画
	/// </summary>
	public ParticleSystem anim;
	/// <summary>
	/// 穿刺开始音效
	/// </summary>
	public AudioSource startVoice;
	/// <summary>
	/// 穿刺结束音效
	/// </summary>
	public AudioSource endVoice;
	/// <summary>
	/// 记录当前穿刺次数
	/// </summary>
	private int curTimes;
	/// <summary>
	/// 记录是否进入穿刺状态，用于死区判断
	/// </summary>
	private bool isEnter;
	/// <summary>
	/// 记录针是否下倾
	/// </summary>
	private bool isDown;
	/// <summary>
	/// 针下探时起始的Y坐标
	/// </summary>
	private float startY;
	/// <summary>
	/// 针下探时起始状态的旋转值
	/// </summary>
	private Quaternion startRot;
	/// <summary>
	/// 记录动画是否正在播放
	/// </summary>
	private bool isPlaying;
	/// <summary>
	/// 记录播放动画的起始时间
	/// </summary>
	private float animStartTime;
	/// <summary>
	/// 控制状态(1点击2拖动3点击结束)
	/// </summary>
	private int state;
	/// <summary>
	/// 用于区分进入和离开动画播放区域分别只播放一次音效
	/// </summary>
	private bool isEndVoicePlayed;
	/// <summary>
	/// 用于区分进入和离开动画播放区域分别只播放一次音效
	/// </summary>
	private bool isStartVoicePlayed;

	/// <summary>
	/// Initialize
	/// </summary>
	private void OnEnable() {
		//清空当前穿刺次数
		curTimes = 0;
		state = 0;
		//重置动画播放起始时间
		animStartTime = 0;
		isEnter = false;
		isPlaying = false;
		isEndVoicePlayed = false;
		isStartVoicePlayed = false;
		//记录针下探前的初始旋转数值
		startRot = movTrans.GetChild(0).localRotation;
		isDown = false;
	}

	/// <summary>
	/// State 1 (pressed but not yet dragged) stabs downward on its own; state 3 (released) returns
	/// upward at the same speed.
	/// </summary>
	private void Update() {
		//猛刺处理
		if(state == 1) {
			// The start height and rotation are captured once per descent, so the tilt lerp
			// measures from where this stab began.
			if(!isDown) {
				isDown = true;
				movTrans.GetChild(0).localRotation = startRot;
				startY = movTrans.localPosition.y;
			}
			UpdatePos(movTrans.localPosition.y - cMoveSpeed * Time.deltaTime);
		}
		//回归处理
		if(state == 3) {
			UpdatePos(movTrans.localPosition.y + cMoveSpeed * Time.deltaTime);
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
			//判断是否为猛刺，如果是则更改状态并Update里进行处理
			if(state == 1) {
				// Only a drag faster than 60 units per event leaves the automatic stab and
				// switches to direct drag control.
				if(Mathf.Abs(t.mDeltaPosition.y) > cMoveJudgeParam) {
					state = 2;
				}
			}
			if(state == 2) {
				//在结构体前搭建,下探的压倾斜度求出,乘倾斜度余弦作为补偿
				if(!isDown) {
					if(t.mDeltaPosition.y > 0) {
						isDown = true;
						movTrans.GetChild(0).localRotation = startRot;
						startY = movTrans.localPosition.y;
					}
				}
				else {
					if(t.mDeltaPosition.y < 0) {
						isDown = false;
					}
				}
				//获取屏幕空间点(点的X和Y对应屏幕上的X和Y,Z轴为相机到物体的距离)
				Vector3 screenSpace = Camera.main.WorldToScreenPoint(movTrans.localPosition);
                //屏幕空间偏移量转世界空间坐标
				float angle = Vector3.Angle(Camera.main.transform.up, movTrans.up) * Mathf.PI / 180;
				// Dividing by the cosine of the camera-to-tool angle makes up for a tilted tool.
				// Example: at 60 degrees the screen offset is doubled. Near 90 degrees the cosine
				// tends to 0 and the offset blows up.
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenSpace + new Vector3(0, -t.mDeltaPosition.y, 0) / Mathf.Cos(angle));

				//获取Y轴坐标
				float newY = worldPos.y;
				//更改Y轴
				UpdatePos(newY);
			}
		}
	}
	//更改Y轴坐标的具体处理
	private void UpdatePos(float pos) {
		//判断是否进入目标点
		if(pos <= minPos) {
			pos = minPos;
			// isEnter counts one stab per visit to the bottom. It only rearms after pos rises more
			// than cMinMove above minPos, so jitter at the bottom does not add extra counts.
			if(!isEnter) {
				isEnter = true;
				curTimes++;
				//精灵状态处理
				if(fadeSprite != null) {
					// Example: finishTimes 4 after 1 stab gives fadeSprite alpha 0.75 and
					// showSprite alpha 0.25.
					fadeSprite.color = new Color(1f, 1f, 1f, 1f - ((float)curTimes) / finishTimes);
				}
				if(showSprite != null) {
					showSprite.color = new Color(1f, 1f, 1f, ((float)curTimes) / finishTimes);
				}
				//判断是否达到目标次数
				if(curTimes >= finishTimes) {
					this.enabled = false;
				}
			}
		}
		//判断是否是死区
		else if(pos > minPos + cMinMove) {
			if(isEnter) {
				isEnter = false;
			}
		}
		//判断是否到达最大位置
		if(pos > maxPos) {
			pos = maxPos;
		}
		//改变Y轴位置
		movTrans.localPosition = new Vector3(movTrans.localPosition.x, pos, movTrans.localPosition.z);
		//针下探的旋转
		if(isDown) {
			// The lerp factor runs from 0 at startY to 1 at minPos. If startY equals minPos the
			// divisor is zero.
			movTrans.GetChild(0).localRotation = Quaternion.Lerp(startRot, Quaternion.Euler(bottomRot), (startY - movTrans.localPosition.y) / (startY - minPos));
		}
		//播放动画
		if(anim != null) {
			if(isPlaying) {
				if(pos < animStartPos || pos > animEndPos) {
					//判断是否该停止播放了
					if(Time.time - animStartTime >= cMinAnimTime) {
						anim.Stop();
					}
					else {
						// This keeps the particles alive for at least cMinAnimTime. Example:
						// leaving the zone 0.3s after start stops them 0.7s later.
						StartCoroutine(StopAnim(animStartTime + cMinAnimTime - Time.time));
					}
					isPlaying = false;
				}
			}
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
			// Each sound fires once per crossing of its threshold and rearms only after pos
			// crosses back.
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
	/// Raises the press up event.
	/// </summary>
	public override void injectTouchEnd(List<ArgTouch> tl) {
		// A release returns the needle upward through Update and ends the tilt.
		if(this.enabled) {
			isDown = false;
			state = 3;
		}
	}
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public override void injectClick(qhInput.ArgTap t) {
		if(this.enabled) {
			isDown = false;
			state = 3;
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
