/*
 * Five group kinds with fixed integer values from 0 to 4.
 */
namespace ExternalControl
{
    internal enum TypeGrp
    {
        TYPE_RECENT = 0,
        TYPE_FREQUENT = 1,
        TYPE_TASKS = 2,
        TYPE_CUSTOM = 3,
        TYPE_PINNED = 4,
    }
}
