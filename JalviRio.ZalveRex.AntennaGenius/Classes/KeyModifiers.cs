/*
 * Combinable bit flags for modifier keys, plus a separate NoRepeat bit.
 */
using System;

namespace JalviRio.ZalveRex.AntennaGenius.Classes
{
    [Flags]
    public enum KeyModifiers
    {
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
        NoRepeat = 0x4000
    }
}
