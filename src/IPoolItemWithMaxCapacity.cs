/// <summary>
/// Implemented by an ObjectPool that caps how many items it creates: once CapacityLimit items
/// exist and none is idle, Get returns null.
/// </summary>
public interface IPoolItemWithMaxCapacity
{
    int CapacityLimit { get; }
}
