using UnityEngine;
using qhInput;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Free XY rubbing mini game: the distance dragged inside a rectangle drives the material blend,
/// with random rub sounds and alternating left/right particles.
/// </summary>
public class ToolLimitedXYMoveCtrl : ModelController {

	/// <summary>
	/// 每次移动有声音的最小距离
	/// </summary>
	private const float cMinMoveWithVoiceDis = 5;
	/// <summary>
	/// 粒子特效的发射最小速度
	/// </summary>
	private const float cParticleSpeed = 10;

	/// <summary>
	/// XY移动完成的具体位置倍数(相对于两点的距离)
	/// </summary>
	public float finishDisMultiple;
	/// <summary>
	/// XY最大坐标
	/// </summary>
	public Vector2 maxPos;
	/// <summary>
	///  XY最小坐标
	/// </summary>
	public Vector2 minPos;
	/// <summary>
	/// 会根据XY轴移动的物体。
	/// </summary>
	public Transform movTrans;
	/// <summary>
	/// 会改变材质的物体
	/// </summary>
	public Transform animTrans;
	/// <summary>
	/// 可变化的音效
	/// </summary>
	public List<AudioSource> audios;
	/// <summary>
	/// XY移动完成时的具体位置(绝对数值)
	/// </summary>
	private float finishDistance;
	/// <summary>
	/// 记录当前移动的距离
	/// </summary>
	private float curDistance;
	/// <summary>
	/// 材质改变的物体的Material
	/// </summary>
	private Material changeMat;
	/// <summary>
	/// 语音是否正在播放
	/// </summary>
	private bool isPlaying;
	/// <summary>
	/// 是否第一次播放了粒子特效
	/// </summary>
	private bool hasPlayParticle;
	/// <summary>
	/// 是否往某一个方向播放了粒子特效(否则一直向不同方向快速运动会刷新特效)
	/// </summary>
	private bool particleDirection;
	/// <summary>
	/// 左侧的粒子特效
	/// </summary>
	public ParticleSystem leftParticle;
	/// <summary>
	/// 右侧的粒子特效
	/// </summary>
	public ParticleSystem rightParticle;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable() {
		//设置XY移动完成的具体位置
		finishDistance = Vector2.Distance(maxPos, minPos) * finishDisMultiple;
		//清空移动距离
		curDistance = 0;
		isPlaying = false;
		hasPlayParticle = false;
		//获取材质的Material
		if(animTrans != null) {
			changeMat = animTrans.GetComponent<MeshRenderer>().material;
			//材质初始化
			if(changeMat.HasProperty("_MixValue")) {
				changeMat.SetFloat("_MixValue", 0);
			}
		}
	}

	/// <summary>
	/// Raises the drag event.
	/// </summary>
	public override void injectTouchMove(qhInput.ArgTouch t) {
		if(this.enabled) {
			//获取屏幕空间点(点的X和Y对应屏幕上的X和Y,Z轴为相机到物体的距离)
			Vector3 screenSpace = Camera.main.WorldToScreenPoint(movTrans.localPosition);
			screenSpace += new Vector3(t.mDeltaPosition.x, -t.mDeltaPosition.y, 0);
			//屏幕空间偏移量转世界空间坐标
			Vector3 newPos = Camera.main.ScreenToWorldPoint(screenSpace);
			// Keeps the original depth, so the clamped position and the distance tally cover only
			// X and Y movement.
			newPos.z = movTrans.localPosition.z;
			//限制XY的移动范围
			if(newPos.x < minPos.x) {
				newPos.x = minPos.x;
			}
			else if(newPos.x > maxPos.x) {
				newPos.x = maxPos.x;
			}
			if(newPos.y < minPos.y) {
				newPos.y = minPos.y;
			}
			else if(newPos.y > maxPos.y) {
				newPos.y = maxPos.y;
			}
			//语音播放
			if(!isPlaying) {
				// A new random clip starts only after the previous one has finished
				// (WaitForAudioStop), so clips do not overlap. This needs audios to be non-empty.
				if(t.mDeltaPosition.magnitude >= cMinMoveWithVoiceDis) {
					isPlaying = true;
					int index = Random.Range(0, audios.Count);
					audios[index].Play();
					StartCoroutine(WaitForAudioStop(audios[index].clip.length));
				}
			}
			//粒子特效播放
			if(leftParticle != null) {
				//有一定速度才播放
				if(t.mDeltaPosition.magnitude >= cParticleSpeed) {
					// After the first burst, a burst only fires when the horizontal direction
					// reverses, so fast zigzags do not restart the same side's effect.
					if(hasPlayParticle) {
						//在每次第一次播放完之后,必须是左右两个方向都各走一次才播放
						if(particleDirection && t.mDeltaPosition.x < 0) {
							particleDirection = !particleDirection;
							leftParticle.Play();
						}
						else if(!particleDirection && t.mDeltaPosition.x > 0) {
							particleDirection = !particleDirection;
							rightParticle.Play();
						}
					}
					else {
						hasPlayParticle = true;
						particleDirection = t.mDeltaPosition.x > 0;
						if(particleDirection) {
							rightParticle.Play();
						}
						else {
							leftParticle.Play();
						}
					}
				}
			}
			//记录当前移动的距离
			curDistance += Vector3.Distance(newPos, movTrans.localPosition);
			//改变位置
			movTrans.localPosition = newPos;
			//判断距离到达成功标准,完成处理
			if(curDistance >= finishDistance) {
				this.enabled = false;
				//材质处理
				if(changeMat != null && changeMat.HasProperty("_MixValue")) {
					changeMat.SetFloat("_MixValue", 1);
				}
			}
			else {
				//材质处理
				if(changeMat != null && changeMat.HasProperty("_MixValue")) {
					changeMat.SetFloat("_MixValue", curDistance / finishDistance);
				}
			}
		}
	}
	/// <summary>
	/// Raises the drag up event.
	/// </summary>
	public override void injectTouchEnd(List<ArgTouch> tl) {
		// Runs even when disabled, so sounds stop after finishing as well. A pending
		// WaitForAudioStop may still clear isPlaying later.
		isPlaying = false;
		hasPlayParticle = false;
		foreach(AudioSource audio in audios) {
			isPlaying = false;
			audio.Stop();
		}
	}
	/// <summary>
	/// WaitForAudioStop function
	/// </summary>
	private IEnumerator WaitForAudioStop(float time) {
		yield return new WaitForSeconds(time);
		isPlaying = false;
	}
}
