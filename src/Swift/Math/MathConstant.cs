namespace Swift.Math
{
    public static class MathConstant
    {
        /// <summary>
        /// 2π as a float, so it can bound UnityEngine.Random.Range(float, float).
        /// </summary>
        public const float PI_DOUBLE = (float)(System.Math.PI * 2);
    }
}
