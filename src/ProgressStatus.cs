/*
 * Three-stage task status: to do, in progress, done.
 */
namespace MonoProtoFramework
{
    public enum ProgressStatus
    {
        TODO, INPROGRESS, DONE
    }
}
