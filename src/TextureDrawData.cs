/*
 * Serializable draw entry pairing texture and colour ids with an alpha.
 */
using System;

[Serializable]
public struct TextureDrawData
{
    public int textureID;
    public int colorID;
    public float alpha;
}
