/*
 * Glow mode with explicit values: Selective is 0 and Fullscreen is 1.
 */
namespace MK.Glow
{
    public enum GlowType
    {
        Selective = 0,
        Fullscreen = 1
    }
}
