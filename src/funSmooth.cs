/// <summary>
/// Any method from float[] to float[] can be passed as this delegate.
/// </summary>
public delegate float[] funSmooth(float[] in_);
