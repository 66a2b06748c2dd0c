/*
 * toggleOn lerps from x to y, toggleOff from y to x, and z also goes to StartLerp.
 */
using UnityEngine;

public class ToggleArg
{
	public Vector3 v3d;
}
