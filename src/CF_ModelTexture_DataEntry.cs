/*
 * Texture row with prices, atlas index, UV rectangle corners, string ID and five fambe/probability
 * pairs. uvMin and uvMax expose the rectangle corners as Vector2 values.
 */
using UnityEngine;


public class CF_ModelTexture_DataEntry : INT_DataEntry_Base{
	public string name;
	public int type;
	public int unlock_price;
	public int base_price;
	public int atlas_index;
	public int color_id;
	public string res_name;
	public string icon_path;
	public float u_min;
	public float v_min;
	public float u_max;
	public float v_max;
	public int string_id;
	public int fambe_1;
	public int probability_1;
	public int fambe_2;
	public int probability_2;
	public int fambe_3;
	public int probability_3;
	public int fambe_4;
	public int probability_4;
	public int fambe_5;
	public int probability_5;

	/// <summary>
	/// Builds a new Vector2 on each read, for example u_min 0.25 and v_min 0.5 give (0.25, 0.5).
	/// </summary>
	public Vector2 uvMin {
		get { 
			Vector2 result;
			result.x = u_min;
			result.y = v_min;

			return result; 
		}
	}
	public Vector2 uvMax {
		get { 
			Vector2 result;
			result.x = u_max;
			result.y = v_max;

			return result; 
		}
	}
}
