/*
 * Samples quadratic and cubic Bezier curves at evenly spaced parameter values. Each
 * GetBezierPoints overload fills an array of segmentNum + 1 points by evaluating t = i /
 * segmentNum with the matching point function. Because t runs from 0 to 1, the first point equals
 * start and the last equals end. The point functions weight the control points with the Bernstein
 * polynomials of degree two and three.
 */
using UnityEngine;

namespace Dradavio
{
    //貝塞爾曲線工具類，提供了計算貝塞爾曲線的方法
    public static class BezierUtils
    {
        //將貝塞爾曲線根據分段后，返回每一分段的點
        //start表示起始點，control表示控制點，end表示結束點，segmentNum表示分段數
        public static Vector3[] GetBezierPoints(Vector3 start, Vector3 control, Vector3 end, int segmentNum)
        {
            //貝塞爾曲線的點集
            Vector3[] path = new Vector3[segmentNum + 1];
            // With segmentNum = 4 the loop runs five times, giving t = 0, 0.25, 0.5, 0.75 and 1.
            // With segmentNum = 0 the single step computes 0 / 0f, so t and the only point are
            // NaN.
            for (int i = 0; i < segmentNum + 1; i++)
            {
                Vector3 pixel = CalculateCubicBezierPoint_n2(i / (float)segmentNum, start, control, end);
                path[i] = pixel;
            }
            return path;
        }

        public static Vector3[] GetBezierPoints(Vector3 start, Vector3 control_0, Vector3 control_1, Vector3 end, int segmentNum)
        {
            //貝塞爾曲線的點集
            Vector3[] path = new Vector3[segmentNum + 1];
            for (int i = 0; i < segmentNum + 1; i++)
            {
                Vector3 pixel = CalculateCubicBezierPoint_n3(i / (float)segmentNum, start, control_0, control_1, end);
                path[i] = pixel;
            }
            return path;
        }

        /// <summary>
        /// Quadratic form (1-t)^2·p0 + 2(1-t)t·p1 + t^2·p2; at t = 0.5 the weights are 0.25, 0.5
        /// and 0.25.
        /// </summary>
        public static Vector3 CalculateCubicBezierPoint_n2(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;

            Vector3 p = Vector3.zero;
            p += uu * p0;
            p += 2 * u * t * p1;
            p += tt * p2;

            return p;
        }

        /// <summary>
        /// Here uuuu = (1-t)^3, uuu = t(1-t)^2, uu = t^2(1-t) and tt = t^3; at t = 0.5 the final
        /// weights are 0.125, 0.375, 0.375 and 0.125, which sum to 1.
        /// </summary>
        public static Vector3 CalculateCubicBezierPoint_n3(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float u = 1 - t;
            float tt = t * t * t;
            float uu = t * t * u;
            float uuu = t * u * u;
            float uuuu = u * u * u;

            Vector3 p = Vector3.zero;
            p += uuuu * p0;
            p += 3 * uuu * p1;
            p += 3 * uu * p2;
            p += tt * p3;

            return p;
        }
    }
}
