/*
 * Redraws a cubic Bézier curve into the LineRenderer every frame from four Transform positions, so
 * moving any point updates the line. Start fetches the LineRenderer from this GameObject if none
 * was assigned.
 */
using UnityEngine;

namespace Dradavio
{
    [RequireComponent(typeof(LineRenderer))]
    public class Bezier : MonoBehaviour
    {
        public Transform StartPoint;        //开始点
        public Transform ControlPoint_0;     //控制点0
        public Transform ControlPoint_1;     //控制点1
        public Transform EndPoint;          //结束点  

        public LineRenderer lineRenderer;
        /// <summary>
        /// Passed to BezierUtils as the segment count. The line's point count comes from the
        /// returned array's length, not from this value.
        /// </summary>
        private int segmentNum = 20;    //两点内生成点的数量

        // Start is called before the first frame update
        // 可以在start里强制获取LineRenderer组件，防止忘记
        void Start()
        {
            if (lineRenderer == null)
            {
                lineRenderer = GetComponent<LineRenderer>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            DrawCurve();
        }

        //根据segmentNum绘制贝塞尔曲线
        void DrawCurve()
        {
            Vector3[] points = BezierUtils.GetBezierPoints(StartPoint.position, ControlPoint_0.position, ControlPoint_1.position, EndPoint.position, segmentNum);

            lineRenderer.positionCount = points.Length; //线段上点的总数

            for (int i = 0; i < points.Length; i++)
            {
                lineRenderer.SetPosition(i, points[i]); //分配线段上的每个点       
            }
        }
    }
}
