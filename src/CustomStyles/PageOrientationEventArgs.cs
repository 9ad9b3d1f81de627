/*
 * Event data holding an orientation, which is set in the constructor and read-only afterwards.
 */
using System;

namespace LanroTra.CustomStyles
{
  public class PageOrientationEventArgs : EventArgs
{
    public PageOrientationEventArgs(PageOrientation orientation)
    {
        Orientation = orientation;
    }

    public PageOrientation Orientation { get; }
}
}
