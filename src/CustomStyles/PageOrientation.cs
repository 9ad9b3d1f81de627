/*
 * Names the two directions a layout can run: vertical or horizontal.
 */
namespace LanroTra.CustomStyles
{
    public enum PageOrientation
    {
        Vertical,
        Horizontal
    }
}
