/// <summary>
/// A pool item that an ObjectPool with initialStack builds up front: each prebuilt item gets
/// OnInitialCreate instead of OnGet/OnRelease before it is pushed onto the pool.
/// </summary>
public interface IPoolItemWithInitialCapacity : IPoolItem
{
    void OnInitialCreate();
}
