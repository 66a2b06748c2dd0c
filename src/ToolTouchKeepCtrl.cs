using UnityEngine;
using qhInput;
using UnityEngine.UI;

/// <summary>
/// 按住工具保持一段时间完成，拖动则取消。
/// </summary>
public class ToolTouchKeepCtrl : ModelController {

	/// <summary>
	/// 最大容差偏移量
	/// </summary>
	private const float cMaxTolerenceOffset = 10;

	/// <summary>
	/// 工具移动的速度
	/// </summary>
	public float cMoveSpeed;
	/// <summary>
	/// 保持到最高处的时间
	/// </summary>
	public float cFinishTime;
	/// <summary>
	/// 游戏中工具的目标位置
	/// </summary>
	public Vector3 aimPos;
	/// <summary>
	/// 会移动物体的提供物
	/// </summary>
	public Transform movTrans;
	/// <summary>
	/// 显示保持进度的滚动条
	/// </summary>
	public Slider progressBar;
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
	/// 初始位置
	/// </summary>
	private Vector3 initPos;
	/// <summary>
	/// 开始计算保持时间的起始时间
	/// </summary>
	private float startTime;
	/// <summary>
	/// 当前移动的状态
	/// </summary>
	private int moveState;
	/// <summary>
	/// 是否正在播放穿刺动画
	/// </summary>
	private bool isPlaying;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable() {
		initPos = movTrans.localPosition;
		moveState = 0;
		isPlaying = false;
	}
	/// <summary>
	/// States: 0 idle, 1 rising to aimPos, 3 holding and timing, 2 returning to initPos.
	/// </summary>
	void Update() {
		switch(moveState) {
			//按下时的动画(缩短后的高度上升至目标位置)
		case 1:
			movTrans.localPosition = Vector3.MoveTowards(movTrans.localPosition, aimPos, cMoveSpeed * Time.deltaTime);
			//播放特效
			if(anim != null) {
				//判断是否该停止播放特效
				if(isPlaying) {
					if(movTrans.localPosition.y < animStartPos || movTrans.localPosition.y > animEndPos) {
						anim.Stop();
						isPlaying = false;
					}
				}
				//判断是否该播放特效
				if(!isPlaying) {
					if(movTrans.localPosition.y >= animStartPos) {
						if(movTrans.localPosition.y <= animEndPos) {
							anim.Play();
							isPlaying = true;
						}
					}
				}
			}
			//判断是否移动到目标位置，进行状态机变化
			if(movTrans.localPosition == aimPos) {
				moveState = 3;
				startTime = Time.time;
			}
			break;
			//抬起时的动画(立即下降到初始位置)
		case 2:
			movTrans.localPosition = Vector3.MoveTowards(movTrans.localPosition, initPos, cMoveSpeed * Time.deltaTime);
			//播放特效
			if(anim != null) {
				//判断是否该停止播放特效
				if(isPlaying) {
					if(movTrans.localPosition.y < animStartPos || movTrans.localPosition.y > animEndPos) {
						anim.Stop();
						isPlaying = false;
					}
				}
				//判断是否该播放特效
				if(!isPlaying) {
					if(movTrans.localPosition.y >= animStartPos) {
						if(movTrans.localPosition.y <= animEndPos) {
							anim.Play();
							isPlaying = true;
						}
					}
				}
			}
			if(movTrans.localPosition == initPos) {
				moveState = 0;
			}
			break;
			//计算保持时间
		case 3:
			// Example: cFinishTime 2 held for 1s gives a bar value of 0.5. Completion only
			// disables the component and leaves the bar below 1.
			if(Time.time - startTime < cFinishTime) {
				progressBar.value = (Time.time - startTime) / cFinishTime;
			}
			else {
				this.enabled = false;
			}
			break;
		}
	}
	/// <summary>
	/// Raises the press down event.
	/// </summary>
	public override void injectTouchBegin(qhInput.ArgTouch t) {
		if(this.enabled) {
			moveState = 1;
			progressBar.value = 0;
		}
	}
	/// <summary>
	/// Raises the drag event.
	/// </summary>
	public override void injectTouchMove(qhInput.ArgTouch t) {
		if(this.enabled) {
			//拖动时要设置无效
			if(Mathf.Abs(t.mDeltaPosition.x) > cMaxTolerenceOffset || Mathf.Abs(t.mDeltaPosition.y) > cMaxTolerenceOffset) {
				moveState = 2;
				progressBar.value = 0;
			}
		}
	}
	/// <summary>
	/// Raises the press up event.
	/// </summary>
	public override void injectTouchEnd(System.Collections.Generic.List<ArgTouch> tl) {
		if(this.enabled) {
			moveState = 2;
			progressBar.value = 0;
		}
	}
	/// <summary>
	/// Raises the click event.
	/// </summary>
	public override void injectClick(qhInput.ArgTap t) {
		if(this.enabled) {
			moveState = 2;
			progressBar.value = 0;
		}
	}
}
