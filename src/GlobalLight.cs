namespace Dradavio
{
    /// <summary>
    /// Holds the last initialised instance as a static reference. Init runs from Awake.
    /// </summary>
    public class GlobalLight : LightBase
    {
        public static GlobalLight I { get; private set; }
        
        public override void Init()
        {
            I = this;
            base.Init();
        }
    }
}
