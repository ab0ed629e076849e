/*
 * Items sortable by a number or a string, optionally selected by key.
 */
namespace MonoProtoFramework
{
    public interface ISortable
    {
        float SortValue ( string key = null );
        string SortString ( string key = null );
    }
}
