using Dradavio.Geometry;

namespace Dradavio
{
    /// <summary>
    /// Creates the object pools. Each pool makes itself the shared ObjectPool&lt;T&gt;.I (and
    /// GroupObjectPool&lt;T&gt;.I) as it is constructed, so Init must run before anything takes an
    /// item; GameCore adds this manager first. Pools with initialStack build their items here.
    /// </summary>
    public class ObjPoolManager : Swift.Component
    {
        public override void Init()
        {
            base.Init();

            // Asset cache entries first: the pools below that prebuild scene objects load them
            // through AssetManager.
            new AssetInfo.Pool();

            // Plain data
            new DamageCalcResult.Pool();
            new DamageCalcInputDataWrap.Pool();
            new ActorHpEffectData.Pool();
            new SkillHitWrap.Pool();
            new ProjectileDataWrap.Pool();
            new SkillTaskDataWrap.Pool();
            new SkillTimeTask.Pool();
            new NodeCount.Pool();
            new GameObjNodeCount.Pool();
            new BuffWithTimeCount.Pool();
            new BulletWithTimeCount.Pool();
            new AreaWithTimeCount.Pool();
            new ActorWithTimeCount.Pool();
            new BeamWithTimeCount.Pool();
            new SkillNodeIconStateData.Pool();
            new SkillNodeEx.SkillNodeMap.SkillNodeMapPool();
            new CirclePool();
            new RectanglePool();
            new RectangleBoundPool();
            new SectorPool();

            // Scene objects
            new ActorObj.Pool();
            new BulletObj.Pool();
            new BulletAniEffectControl.Pool();
            new ProjectileNodeObj.Pool();
            new BeamObj.Pool();
            new ActorRayEffect.Pool();
            new AreaeffectGroupPool();
            new AreaUnitEffectGroupPool();
            new ActorEffectCtrlPool();
            new ActorEfectUnitPool();
            new MeleeFanShapeHitPool();
            new MeleeParticleCtrl.Pool();
            new MeleeHitAnimationCtrl.Pool();
            new SoundEffectPlayer.Pool();
            new HpFlyEffectPool();
        }

        /// <summary>
        /// The floating heal numbers, one pool item prefab each.
        /// </summary>
        public class HpFlyEffectPool : ObjectPool<HpFlyEffect>
        {
            protected override HpFlyEffect CreateNewOne()
            {
                return AssetManager.LoadPoolItem<HpFlyEffect>("HpFlyEffect", true, MapScene.NotDestoryTran);
            }
        }
    }
}
