/// <summary>
/// Common base of the object pools (ObjectPool&lt;T&gt; for plain objects, PrefabPool&lt;T&gt; for
/// scene objects), so any pool can be held without its item type.
/// </summary>
public abstract class PoolBase
{
}
