using UnityEngine;

/// <summary>
/// Drag-to-finish mini game: vertical drags move movTrans between minPos and maxPos, and the total
/// distance travelled drives the material blend until it reaches finishDistance.
/// </summary>
public class ToolLimitedMoveCtrl : ModelController {

	/// <summary>
	/// Y轴移动完成的具体位置倍数(相对于最大移动距离)
	/// </summary>
	public float finishDisMultiple;
	/// <summary>
	/// Y轴最大移动距离
	/// </summary>
	public float maxPos;
	/// <summary>
	/// Y轴最小移动距离
	/// </summary>
	public float minPos;
	/// <summary>
	/// 会根据Y轴移动的物体。
	/// </summary>
	public Transform movTrans;
	/// <summary>
	/// 会改变材质的物体
	/// </summary>
	public Transform animTrans;
	/// <summary>
	/// Y轴移动完成时的具体位置(绝对数值)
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
	/// Raises the enable event.
	/// </summary>
	private void OnEnable() {
		//设置Y轴移动完成的具体位置
		finishDistance = (maxPos - minPos) * finishDisMultiple;
		//清空Y轴移动距离
		curDistance = 0;
		//获取材质改变的物体的Material
		if(animTrans != null) {
			// Reading .material gives this renderer its own material instance, so setting
			// _MixValue does not change other objects that share the material.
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
			// Screen Y grows upwards while the touch delta here is subtracted, so a drag's
			// direction maps inverted onto world Y.
			screenSpace += new Vector3(0, -t.mDeltaPosition.y, 0);
			//屏幕空间偏移量转世界空间坐标
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenSpace);
			//获取Y轴坐标
			float newY = worldPos.y;
			//限制Y轴的移动范围
			if(newY < minPos) {
				newY = minPos;
			}
			else if(newY > maxPos) {
				newY = maxPos;
			}
			//记录当前移动的距离
			curDistance += Mathf.Abs(newY - movTrans.localPosition.y);
			//改变Y轴位置
			movTrans.localPosition = new Vector3(movTrans.localPosition.x, newY, movTrans.localPosition.z);
			//判断距离到达成功标准,完成处理
			if(curDistance >= finishDistance) {
				// Disabling stops further drags, because every input handler checks enabled;
				// OnEnable resets the progress when the component is enabled again.
				this.enabled = false;
				//材质处理
				if(changeMat != null && changeMat.HasProperty("_MixValue")) {
					changeMat.SetFloat("_MixValue", 1);
				}
			}
			else {
				//材质处理
				if(changeMat != null && changeMat.HasProperty("_MixValue")) {
					// Example: finishDistance 4 and curDistance 1 give a blend of 0.25. If
					// finishDistance is 0, the branch above is always taken first.
					changeMat.SetFloat("_MixValue", curDistance / finishDistance);
				}
			}
		}
	}
}
