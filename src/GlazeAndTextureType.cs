/// <summary>
/// Ways glaze can layer relative to texture, with None as zero.
/// </summary>
public enum GlazeAndTextureType
{
    None = 0,
    GlazeOnTexture = 1,
    GlazeBelowTexture = 2,
    GlazeBetweenTexture = 3,
}
