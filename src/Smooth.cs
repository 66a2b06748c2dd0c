/*
 * Smooths a window of values around one position with the method chosen in enmSmooth. calcSmooth
 * copies range values from each side of pos into a window of 2×range+1. Where the window passes an
 * end of the array, it repeats the nearest in-bounds value. It runs the chosen SmoothMethod
 * function on that window and writes the results back at in-bounds positions of a copy of the
 * input, so the input array itself is not modified.
 */
using UnityEngine;

public class Smooth : MonoBehaviour
{

    /// <summary>
    /// Quad3 maps to quadraticSmooth5. NA, or any value the switch does not match, returns an
    /// unchanged copy.
    /// </summary>
    public enum Method { NA, Linear3, Linear5, Quad3 };
    public Method enmSmooth;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public float[] calcSmooth(float[] values, int pos, int range)
    {
        int n = values.Length;
        float[] ret = new float[n];
        float[] data = new float[range + range + 1];
        int dataN = data.Length;
        // pos must index into values, otherwise this line throws IndexOutOfRangeException.
        float start = data[range] = values[pos];
        float startLeft = start;
        float startRight = start;

        for (int i = 1; i <= range; i++)
        {
            if (pos - i >= 0 && pos - i < n)
            {
                // Padding example: values {1,2,3} with pos 0 and range 2 give the window
                // {1,1,1,2,3}.
                data[range - i] = startLeft = values[pos - i];
            }
            else
            {
                data[range - i] = startLeft;
            }

            if (pos + i >= 0 && pos + i < n)
            {
                data[range + i] = startRight = values[pos + i];
            }
            else
            {
                data[range + i] = startRight;
            }
        }

        for (int i = 0; i < n; i++)
        {
            ret[i] = values[i];
        }
        funSmooth fun = null;
        switch (enmSmooth)
        {
            case Method.Linear3:
                fun = SmoothMethod.linearSmooth3;
                break;
            case Method.Linear5:
                fun = SmoothMethod.linearSmooth5;
                break;
            case Method.Quad3:
                fun = SmoothMethod.quadraticSmooth5;
                break;

        }
        if (fun != null)
        {
            float[] smoothData = fun(data);
            for (int i = 0; i < dataN; i++)
            {
                // Window slot i maps to array index pos+i−range. Padded slots are smoothed too,
                // but their results are dropped.
                int index = pos + i - range;
                if (index >= 0 && index < n) ret[index] = smoothData[i];
            }
        }

        return ret;
    }


}
