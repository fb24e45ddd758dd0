/*
 * Provides pooled 2D shapes and overlap tests between them. Each shape is filled through Init,
 * which returns the same instance so a pool Get can be chained into it. A Rectangle is built
 * either directly or from a center-free RectangleBound. For the second way, Init(bound) runs first
 * and SyncCenter second, because Init(bound) sets neither Center nor Vertexes. The tests in
 * GeometryExtension first reject by distance, then compare one-dimensional spans from
 * Utils.Project and Utils.Intersect.
 */
using Dradavio.Geometry;
using Swift;
using System;
using UnityEngine;

namespace Dradavio.Geometry {

    #region Geometry Shapes

    //==============================================================
    // This area is for object pool. 

    public abstract class GeometryPool<T>: ObjectPool<T> where T : class, IPoolItem {
        protected override bool initialStack => true;
        protected override int initialCapacity => 500;
    }

    public class CirclePool: GeometryPool<Circle> {
        protected override Circle CreateNewOne() => new Circle();
    }

    public class RectanglePool: GeometryPool<Rectangle> {
        protected override Rectangle CreateNewOne() => new Rectangle();
    }

    public class RectangleBoundPool: GeometryPool<RectangleBound> {
        protected override RectangleBound CreateNewOne() => new RectangleBound();
    }

    public class SectorPool : GeometryPool<Sector> {
        protected override Sector CreateNewOne() => new Sector();
    }

    //=================================================================
    // This area is for the concrete shapes

    public class Circle: IPoolItemWithInitialCapacity {
        public Vector2 Center;
        public float R;

        public Circle Init(Vector2 c, float r) {
            Center = c;
            R = r;
            return this;
        }

        public void OnGet() { }
        public void OnRelease() { }
        public void OnInitialCreate() { }
    }

    /// <summary>
    /// A rectangle with size and orientation but no position. Its Vertexes are offsets from an
    /// origin, so one bound can be placed at many centers through Rectangle.SyncCenter.
    /// </summary>
    public class RectangleBound: IPoolItemWithInitialCapacity {
        public float W, H;
        public Vector2 DirW, DirH;
        public Vector2[] Vertexes;
        public float Diagonal;

        public RectangleBound Init(float w, float h, Vector2 dirw, Vector2 dirh) {
            W = w;
            H = h;
            DirW = dirw;
            DirH = dirh;
            // Corners go around the rectangle in the order (+W,+H), (+W,-H), (-W,-H), (-W,+H)
            // half-extents, so consecutive entries share an edge. dirw and dirh are used as given.
            Vertexes = new Vector2[] {
                w / 2 * dirw + h / 2 * dirh,
                w / 2 * dirw - h / 2 * dirh,
                -w / 2 * dirw - h / 2 * dirh,
                -w / 2 * dirw + h / 2 * dirh,
            };
            // This is the full diagonal, not half of it: for w = 3 and h = 4 it is 5.
            Diagonal = (float)Math.Sqrt(w * w + h * h);
            return this;
        }

        /// <summary>
        /// Returns a new pooled bound and leaves the operand unchanged. Multiplication scales both
        /// sides (2 by 4 times 1.5 gives 3 by 6), while + adds v to each side (2 by 4 plus 1 gives
        /// 3 by 5).
        /// </summary>
        public static RectangleBound operator* (RectangleBound bound, float v)
            => ObjectPool<RectangleBound>.I.Get().Init(bound.W * v, bound.H * v, bound.DirW, bound.DirH);
        public static RectangleBound operator+ (RectangleBound bound, float v)
            => ObjectPool<RectangleBound>.I.Get().Init(bound.W + v, bound.H + v, bound.DirW, bound.DirH);

        public void OnGet() { }
        public void OnRelease() { }
        public void OnInitialCreate() { }
    }

    public class Rectangle : IPoolItemWithInitialCapacity {
        public Vector2 Center;
        public float W, H;
        public Vector2 DirW, DirH;
        public Vector2[] Vertexes;
        public float Diagonal;

        public Rectangle Init(Vector2 c, float w, float h, Vector2 dirw, Vector2 dirh) {
            Center = c;
            W = w;
            H = h;
            DirW = dirw.normalized;
            DirH = dirh.normalized;
            // Corners are built from dirw and dirh as passed, while DirW and DirH are stored
            // normalized. With unit vectors, each corner sits W/2 along DirW and H/2 along DirH
            // from c.
            Vertexes = new Vector2[] { 
                c + w / 2 * dirw + h / 2 * dirh,
                c + w / 2 * dirw - h / 2 * dirh,
                c - w / 2 * dirw - h / 2 * dirh,
                c - w / 2 * dirw + h / 2 * dirh,
            };
            Diagonal = (float)Math.Sqrt(w * w + h * h);
            return this;
        }

        public Rectangle Init(RectangleBound bound) {
            W = bound.W;
            H = bound.H;
            DirW = bound.DirW;
            DirH = bound.DirH;
            Diagonal = bound.Diagonal;
            return this;
        }

        /// <summary>
        /// Offsets each of the bound's corners by c, giving the absolute corners that the overlap
        /// tests project.
        /// </summary>
        public Rectangle SyncCenter(RectangleBound bound, Vector2 c) {
            Center = c;
            Vertexes = FC.Map(bound.Vertexes, p => p + c);
            return this;
        }

        /// <summary>
        /// Tests along DirW and DirH, which are expected to be unit length.
        /// </summary>
        public bool Contains(Vector2 p) {
            // Edges count as inside. With W = 4 and H = 2 on world axes and Center at the origin,
            // (2, 1) is inside and (2.1, 0) is not.
            Vector2 v = p - Center;
            return Math.Abs(Vector2.Dot(v, DirW)) <= W / 2
                && Math.Abs(Vector2.Dot(v, DirH)) <= H / 2;
        }

        public void OnGet() { }
        public void OnRelease() { }
        public void OnInitialCreate() { }
    }

    public class Sector : IPoolItemWithInitialCapacity {
        public Vector2 Pos;
        public Vector2 Dir;
        public float R;
        public float HalfAngle;

        public Vector2 Edge_L;
        public Vector2 Edge_R;
        public (float min, float max) Project_L;
        public (float min, float max) Project_R;

        public Sector Init (Vector2 pos, Vector2 dir, float r, float ha) {
            Pos = pos;
            Dir = dir;
            R = r;
            HalfAngle = ha;
            // Edge_L is Dir turned counterclockwise by the half angle (in degrees) and Edge_R is
            // turned clockwise. Each is scaled to R and measured from the apex rather than in
            // world space.
            Edge_L = dir.normalized.Rotate(ha) * r;
            Edge_R = dir.normalized.Rotate(-ha) * r;
            // Projects the apex and both edge tips onto each edge direction. For Dir = (1,0), R =
            // 2 and HalfAngle = 45, Edge_R is perpendicular to Edge_L, so Project_L is (0, 2).
            Project_L = Utils.Project(Edge_L, Vector2.zero, Edge_L, Edge_R);
            Project_R = Utils.Project(Edge_R, Vector2.zero, Edge_L, Edge_R);
            return this;
        }

        /// <summary>
        /// The two halves, turned ha/2 each way with half angle ha/2, together cover the span of
        /// one sector with half angle ha.
        /// </summary>
        public static Sector[] Split (Vector2 pos, Vector2 dir, float r, float ha) {
            return new Sector[2] {
                ObjectPool<Sector>.I.Get().Init(pos, dir.Rotate(ha / 2), r, ha / 2),
                ObjectPool<Sector>.I.Get().Init(pos, dir.Rotate(-ha / 2), r, ha / 2)
            };
        }

        public void OnGet() { }
        public void OnRelease() { }
        public void OnInitialCreate() { }
    }

    //==============================================================
    // This area is for the quick check of colliders

    public static class GeometryExtension {

        /// <summary>
        /// Check if circle intersected with the axis-parallel rectangle.
        /// </summary>
        public static bool CircleIntersectRectangle(this Circle circle, Rectangle rect) {
            // Diagonal is the full length, so this distance is larger than the true reach and
            // rejects only shapes that are clearly apart.
            float check = circle.R + rect.Diagonal;
            if ((circle.Center - rect.Center).sqrMagnitude > check * check)
                return false;

            var s0 = (min: 0f, max: circle.R);
            // Compares spans along the line through both centers. The circle covers 0 to R along
            // it, and the rectangle corners are projected relative to the circle center.
            var s1 = Utils.Project(rect.Center - circle.Center, rect.Vertexes, (p => p - circle.Center));
            return Utils.Intersect(s0, s1);
        }

        /// <summary>
        /// Check if rectangle intersected with the general rectangle. 
        /// Note that this might be time-consuming, so avoid checking it too frequently.
        /// </summary>
        public static bool RectangleIntersectRectangle(this Rectangle rect0, Rectangle rect1) {
            //检查是否两个矩形是轴平行的。
            if (Vector2.Dot(rect0.DirH, Vector2.right) == 0 || Vector2.Dot(rect0.DirH, Vector2.up) == 0) {
                // The axis check uses exact comparison, so a direction with a tiny floating error
                // takes the general path.
                if (Vector2.Dot(rect1.DirH, Vector2.right) == 0 || Vector2.Dot(rect1.DirH, Vector2.up) == 0) {
                    return RectangleIntersectRectangle_AxisParallel(rect0, rect1);
                }
            }

            //首先用外接圆筛一次
            float check = rect0.Diagonal + rect1.Diagonal;
            if ((rect0.Center - rect1.Center).sqrMagnitude > check * check)
                return false;

            //然后再进行投影法筛选，是否相交
            if (!Utils.CheckRectanglesToAxis(rect0.DirH, rect0.Vertexes, rect1.Vertexes))
                return false;
            // Two rectangles have only these four edge directions as candidate separating axes. If
            // the spans overlap on all four, the rectangles intersect, and any disjoint axis
            // returns false at once.
            if (!Utils.CheckRectanglesToAxis(rect0.DirW, rect0.Vertexes, rect1.Vertexes))
                return false;
            if (!Utils.CheckRectanglesToAxis(rect1.DirW, rect1.Vertexes, rect0.Vertexes))
                return false;
            if (!Utils.CheckRectanglesToAxis(rect1.DirH, rect1.Vertexes, rect0.Vertexes))
                return false;

            return true;
        }

        /// <summary>
        /// Check if rectangle intersected with the axis-parallel rectangle.
        /// Avoid any operation causing GC alloc.
        /// </summary>
        public static bool RectangleIntersectRectangle_AxisParallel(this Rectangle rect0, Rectangle rect1) {
            // Checks first whether a corner of one rectangle lies inside the other, then compares
            // the extents along the world axes so crossing shapes are also caught.
            foreach (var v in rect0.Vertexes) {
                if (rect1.Contains(v))
                    return true;
            }
            foreach (var v in rect1.Vertexes) {
                if (rect0.Contains(v))
                    return true;
            }
            // These are the world x and y half-extents. For DirW = (1,0), DirH = (0,1), W = 4 and
            // H = 2, they give hx0 = 2 and hy0 = 1, and touching edges still count as overlap.
            float hx0 = Math.Abs(rect0.DirW.x) * rect0.W / 2 + Math.Abs(rect0.DirH.x) * rect0.H / 2;
            float hy0 = Math.Abs(rect0.DirW.y) * rect0.W / 2 + Math.Abs(rect0.DirH.y) * rect0.H / 2;
            float hx1 = Math.Abs(rect1.DirW.x) * rect1.W / 2 + Math.Abs(rect1.DirH.x) * rect1.H / 2;
            float hy1 = Math.Abs(rect1.DirW.y) * rect1.W / 2 + Math.Abs(rect1.DirH.y) * rect1.H / 2;
            return Math.Abs(rect0.Center.x - rect1.Center.x) <= hx0 + hx1
                && Math.Abs(rect0.Center.y - rect1.Center.y) <= hy0 + hy1;
        }

        /// <summary>
        /// Check if sector intersected with the axis-parallel rectangle.
        /// </summary>
        public static bool SectorIntersectRectangle(this Sector sector, Rectangle rect) {
            //首先剪结构：距离
            if ((sector.Pos - rect.Center).magnitude > sector.R + (rect.Vertexes[0] - rect.Center).magnitude)
                return false;
            //然后左右投影
            var s1 = Utils.Project(sector.Edge_L, rect.Vertexes, (p => p - sector.Pos));
            // Spans are measured from the apex, matching Project_L, which was built from
            // apex-relative edges. If the spans are disjoint along an edge, the shapes cannot
            // overlap.
            if (!Utils.Intersect(sector.Project_L, s1))
                return false;
            var s2 = Utils.Project(sector.Edge_R, rect.Vertexes, (p => p - sector.Pos));
            if (!Utils.Intersect(sector.Project_R, s2))
                return false;
            //最后投影角平分线
            var proj = rect.Center - sector.Pos;
            // Unity's SignedAngle is counterclockwise-positive in -180 to 180. Adding 360 to
            // negative values gives the counterclockwise angle from Edge_R, between 0 and 360.
            var angle = Vector2.SignedAngle(sector.Edge_R, proj);
            angle = angle < 0 ? angle + 360 : angle;
            var wingProj = Utils.Project(proj, Vector2.zero, sector.Edge_L, sector.Edge_R);
            // A center direction inside the 2 * HalfAngle span reaches the arc, so the sector
            // extends the full R along it. With HalfAngle = 45, a center straight ahead gives 45,
            // which is inside; one behind gives 225 and keeps the triangle's span.
            if (angle < 2 * sector.HalfAngle)
                wingProj.max = sector.R;
            var s3 = Utils.Project(proj, rect.Vertexes, (p => p - sector.Pos));
            if (!Utils.Intersect(wingProj, s3))
                return false;
            return true;
        }
    }
    #endregion
}
