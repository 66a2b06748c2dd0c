/*
 * Row type for an ID-keyed curve pairing a time with low, mid and high temperatures.
 */
using UnityEngine;

public class CF_K_Curve_DataEntry : INT_DataEntry_Base
{
	public float time;
	public int low_temperature;
	public int mid_temperature;
	public int high_temperature;
}
