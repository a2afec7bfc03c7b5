/*
 * Four sort orders for a list: by name or score, ascending or descending.
 */
namespace BelreRo.Networking
{
    public enum Sort_By_Category
    {
        Name_Ascending, Name_Descending, Score_Ascending, Score_Descending
    }
}
