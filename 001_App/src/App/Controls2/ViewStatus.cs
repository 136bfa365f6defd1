/*
 * The state a view is drawn in, and the Android-like gravity flags. PadRenderer names its five
 * frames in Pascal case, the MPE views in upper case; the upper-case names are the same values.
 * A selected MPE view shows the second (hover) frame, as the views have no hover of their own.
 */
using System;

namespace App.Controls2
{
    public enum ViewStatus
    {
        Normal, Hover, Pressed, Disabled, Focused,
        NORMAL = Normal, SELECTED = Hover, PRESSED = Pressed, DISABLE = Disabled, FOCUSED = Focused
    }

    [Flags]
    public enum Gravity
    {
        NONE = 0,
        CENTER_HORIZONTAL = 0x01,
        LEFT = 0x03,
        RIGHT = 0x05,
        HORIZONTAL_GRAVITY_MASK = 0x07,
        CENTER_VERTICAL = 0x10,
        TOP = 0x30,
        BOTTOM = 0x50,
        VERTICAL_GRAVITY_MASK = 0x70
    }
}
