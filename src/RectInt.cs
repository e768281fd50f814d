/// <summary>
/// Integer rectangle stored as left, top, width and height, deriving right and bottom; e.g. Left 2
/// and Width 3 give Right 5.
/// </summary>
[System.Serializable]
public struct RectInt
{
    public int Left;
    public int Top;
    public int Width;
    public int Height;

    public RectInt(int x, int y, int width, int height)
    {
        Left = x;
        Top = y;
        Width = width;
        Height = height;
    }

    public int Right { get { return Left + Width; } }

    public int Bottom { get { return Top + Height; } }
}
