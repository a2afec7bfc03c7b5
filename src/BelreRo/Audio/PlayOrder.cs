/*
 * Names two playback orders as enum values: sequential or shuffled.
 */
namespace BelreRo.Audio
{
    public enum PlayOrder
    {
        Sequential,
        Shuffle,
    }
}
