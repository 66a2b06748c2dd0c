/// <summary>
/// Named rectangle with float position x, y and size width, height.
/// </summary>
internal struct TextureData
{
    public string name;
    public float x;
    public float y;
    public float width;
    public float height;
}
