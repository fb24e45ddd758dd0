/*
 * Adds one read-write EnumDynamicScaleType property on top of IEffectBase.
 */
namespace Dradavio
{
    //声明该效果是一个动态变化的范围缩放效果 范围(Range)缩放值的计算方式
    //不同的动态计算依据计算方式见枚举
    public interface IDynamicChangeRangeScale : IEffectBase
    {
        public EnumDynamicScaleType EnumDynamicScaleType { get; set; }
    }
}
