/*
 * A pooled pair of remaining time and interval, reset to zero on each get, used by BrainNode
 * timers.
 */
namespace Dradavio
{
	public class NodeCount : IPoolItem
	{
		public void OnGet()
		{
			this.Count = 0;
			this.interval = 0;
		}

		public void OnRelease()
		{

		}

		public float Count;
		public float interval;
		public class Pool : ObjectPool<NodeCount>
		{
			protected override NodeCount CreateNewOne()
			{
				return new NodeCount();
			}
		}
	}
}
