/// <summary>
/// Provides three smoothing filters, each returning a new array the same length as the input. An
/// input shorter than the window (3 or 5 points) is copied unchanged. Otherwise interior points use
/// a centred window and the points at each end use one-sided formulas. The weights of every formula
/// sum to its divisor, so a constant input comes back unchanged.
/// </summary>
public class SmoothMethod
{
    public static float[] linearSmooth3(float[] in_)
    {
        //--------------------------线性平滑3点------------------------------
        int n = in_.Length;
        float[] out_ = new float[n];
        if (n < 3)
        {
            for (int i = 0; i <= n - 1; i++)
            {
                out_[i] = in_[i];
            }
        }
        else
        {
            // A straight line passes through unchanged: {0,3,6} gives (0+6−6)/6 = 0, then
            // (0+3+6)/3 = 3, then (30+6−0)/6 = 6.
            out_[0] = (5 * in_[0] + 2 * in_[1] - 1 * in_[2]) / 6;			//前面点的平滑公式

            for (int i = 1; i <= n - 2; i++)
            {
                out_[i] = (in_[i - 1] + in_[i] + in_[i + 1]) / 3;
            }

            out_[n - 1] = (5 * in_[n - 1] + 2 * in_[n - 2] - in_[n - 3]) / 6;	//后面点的平滑公式
        }

        return out_;
    }

    public static float[] linearSmooth5(float[] in_)
    {
        //--------------------------线性平滑5点------------------------------
        int n = in_.Length;
        float[] out_ = new float[n];

        if (n < 5)
        {
            for (int i = 0; i <= n - 1; i++)
            {
                out_[i] = in_[i];
            }
        }
        else
        {
            out_[0] = (3 * in_[0] + 2 * in_[1] + 1 * in_[2] - 1 * in_[4]) / 5;
            // The second point uses only the first four inputs, with weights 4,3,2,1 over 10.
            out_[1] = (4 * in_[0] + 3 * in_[1] + 2 * in_[2] + 1 * in_[3]) / 10;

            for (int i = 2; i <= n - 3; i++)
            {
                out_[i] = (in_[i - 2] + in_[i - 1] + in_[i] + in_[i + 1] + in_[i + 2]) / 5;
            }

            out_[n - 2] = (4 * in_[n - 1] + 3 * in_[n - 2] + 2 * in_[n - 3] + 1 * in_[n - 4]) / 10;
            out_[n - 1] = (3 * in_[n - 1] + 2 * in_[n - 2] + 1 * in_[n - 3] - 1 * in_[n - 5]) / 5;
        }

        return out_;
    }

    public static float[] quadraticSmooth5(float[] in_)
    {
        //--------------------------二次平滑5点------------------------------
        int n = in_.Length;
        float[] out_ = new float[n];

        if (n < 5)
        {
            for (int i = 0; i <= n - 1; i++)
            {
                out_[i] = in_[i];
            }
        }
        else
        {
            // Interior weights are (−3,12,17,12,−3)/35. A spike {0,0,35,0,0} becomes 17 at its
            // centre.
            out_[0] = (31 * in_[0] + 9 * in_[1] - 3 * in_[2] - 5 * in_[3] + 3 * in_[4]) / 35;
            out_[1] = (9 * in_[0] + 13 * in_[1] + 12 * in_[2] + 6 * in_[3] - 5 * in_[4]) / 35;
            for (int i = 2; i <= n - 3; i++)
            {
                out_[i] = (-3 * (in_[i - 2] + in_[i + 2]) + 12 * (in_[i - 1] + in_[i + 1]) + 17 * in_[i]) / 35;
            }
            out_[n - 2] = (9 * in_[n - 1] + 13 * in_[n - 2] + 12 * in_[n - 3] + 6 * in_[n - 4] - 5 * in_[n - 5]) / 35;
            out_[n - 1] = (31 * in_[n - 1] + 9 * in_[n - 2] - 3 * in_[n - 3] - 5 * in_[n - 4] + 3 * in_[n - 5]) / 35;
        }

        return out_;
    }
}
