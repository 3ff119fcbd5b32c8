/// <summary>EXIF orientation of a photo, 1 to 8: where the stored image's first row and column lie.</summary>
public enum OrientationTag
{
    TopLeft = 1,
    TopRight = 2,
    BottomRight = 3,
    BottomLeft = 4,
    LeftTop = 5,
    RightTop = 6,
    RightBottom = 7,
    LeftBottom = 8
}
