/*
 * Defines horizontal and vertical alignment enums, each starting at zero.
 */
using UnityEngine;

namespace UIHtml
{
    public enum ALIGN
    {
        LEFT = 0,
        CENTER,
        RIGHT
    }

    public enum VALIGN
    {
        TOP = 0,
        CENTER,
        BOTTOM
    }
}
