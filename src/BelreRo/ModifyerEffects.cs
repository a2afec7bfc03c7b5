/*
 * Three effect values: Repeat, Reverse, or None for no effect.
 */
namespace BelreRo
{
    public enum ModifyerEffects
    {
        Repeat,
        Reverse,
        None,
    }
}
