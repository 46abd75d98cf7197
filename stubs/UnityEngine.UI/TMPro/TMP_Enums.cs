// Stand-in for TextMesh Pro's enums: text alignment, font styles and overflow modes.
using System;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft,
        Top,
        TopRight,
        Midline,
        MidlineLeft,
        MidlineRight,
        CaplineLeft,
        Center,
        CenterGeoAligned,
        BottomLeft,
        Bottom,
        BottomRight
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    public enum TextOverflowModes
    {
        Overflow = 0
    }
}
