namespace BelreRo
{
    // Animation reel states - can go forward or backward through source texture
    public enum AnimationOrder
    {
        /// <summary>
        /// Forward steps through frames in order; Reverse steps backward.
        /// </summary>
        Forward,
        Reverse,
    }
}
