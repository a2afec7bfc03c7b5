/*
 * Screen transition kinds: none, fading to, or fading from.
 */
namespace BelreRo
{
    public enum TransistionType
    {
        None,
        Fade_To,
        Fade_From,
    }

}
