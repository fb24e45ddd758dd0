/*
 * Copies every entry of the second dictionary into the first, overwriting values for keys that
 * already exist.
 */
namespace Dradavio
{
    public static class CsvManagerExt
    {
        public static void Load<T0, T1>(this System.Collections.Generic.Dictionary<T0, T1> dic0, System.Collections.Generic.Dictionary<T0, T1> dic1)
        {
            foreach (var kv in dic1)
            {
                dic0[kv.Key] = kv.Value;
            }
        }
    }
}
