/*
 * Three enums, each numbered from 0; their defaults are Never, Low and HP.
 */
namespace Dradavio
{
    public enum TrainFrequencyOption
    {
        Never,
        Low,
        Middle,
        High,
    }

    public enum TrainHPOption
    {
        Low,
        Middle,
        High,
        VHight,
    }

    public enum TrainOption
    {
        HP,
        Frequency,
    }
}
