/// <summary>
/// An object that an ObjectPool, GroupObjectPool or PrefabPool hands out and takes back. The pool
/// calls OnGet each time it hands the item out and OnRelease each time it takes it back, so the
/// item resets itself there.
/// </summary>
public interface IPoolItem
{
    void OnGet();

    void OnRelease();
}
