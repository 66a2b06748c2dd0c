// Stand-in for the camera heat-distortion image effect (a renderer part): it keeps DistortStrength.
using UnityEngine;

public class DistortionScript : MonoBehaviour
{
    public float DistortStrength;
}
