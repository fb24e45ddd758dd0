/*
 * Holds one compile-time string constant, inlined into each use when the caller is built.
 */
namespace Dradavio
{
    public static class OpDefine
    {
        public const string DefaultOpName = "DefaultOpName";
    }
}
