/*
 * Exercises the object pools: an item given back with Release joins the inactive set, and the next
 * Get hands out that same instance, reset to its defaults.
 */
using Dradavio;
using Xunit;

namespace Game.Tests
{
    public class PoolTests
    {
        [Fact]
        public void ReleasedItemIsHandedOutAgain()
        {
            var pool = new NodeCount.Pool();
            // The test expects constructing a pool to make it the shared instance reached through
            // I.
            Assert.Same(pool, ObjectPool<NodeCount>.I);

            var item = pool.Get();
            item.Count = 3;
            pool.Release(item);
            Assert.Equal(1, pool.countInactive);

            var again = pool.Get();

            Assert.Same(item, again);
            Assert.Equal(0, again.Count);
            // countAll stays 1 because the second Get reused the released item instead of creating
            // another.
            Assert.Equal(1, pool.countAll);
        }

        [Fact]
        public void AssetInfoResetsWhenReleased()
        {
            var pool = new AssetInfo.Pool();
            var info = pool.Get().SetAssetPath("Assets/Configs/Actor.csv");
            info.RefCount = 2;
            info.depends.Add(new AssetInfo());
            Assert.True(info.Actived);

            pool.Release(info);

            Assert.False(info.Actived);
            Assert.Null(info.assetPath);
            Assert.Equal(0, info.RefCount);
            Assert.Empty(info.depends);
            Assert.Same(info, pool.Get());
        }
    }
}
