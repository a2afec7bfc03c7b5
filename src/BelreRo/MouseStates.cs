/*
 * Twelve mouse states: adding objects or backdrops, texture and vertex edits, editor commands, or
 * None.
 */
namespace BelreRo
{
    public enum MouseStates
    {
        Add_Object,
        Add_BackDrop,
        None,
        Change_Texture,
        Edit_Vertices,
        Editor_Config,
        Editor_Play,
        Editor_Stop,
        Editor_Save,
        Editor_Load,
        Editor_New,
        Editor_Making_Joint,
    }
}
