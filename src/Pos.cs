/*
 * Stores a 2D point or direction as float x and y, where up is +y and right is +x, along with
 * grid-style arithmetic. Equality compares both coordinates exactly. Distances use either the sum
 * of the axis differences or the larger axis difference, and the multiply operators scale each
 * axis separately.
 */
using System;

namespace Dradavio
{
    public struct Pos
    {
        // 两个浮点数
        public float x, y;
        public Pos(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        //判断 xy 是否相等
        public bool SameXY(Pos other)
        {
            // Exact float comparison, the same as ==, so values that differ only by rounding error
            // count as different.
            return this.x == other.x && this.y == other.y;
        }

        //标准化
        public Pos Normalize()
        {
            // Clamps each axis to its sign, so (3, -0.5) becomes (1, -1) and 0 stays 0; this
            // changes the value in place as well as returning the result.
            if (x < 0)
                x = -1;
            else if (x > 0)
                x = 1;

            if (y < 0)
                y = -1;
            else if (y > 0)
                y = 1;

            return this;
        }

        public static Pos zero
        {
            get { return new Pos(0, 0); }
        }
        public static Pos up
        {
            get { return new Pos(0, 1); }
        }

        public static Pos down
        {
            get { return new Pos(0, -1); }
        }

        public static Pos left
        {
            get { return new Pos(-1, 0); }
        }

        public static Pos right
        {
            get { return new Pos(1, 0); }
        }

        public static Pos up_left
        {
            get { return new Pos(-1, 1); }
        }

        public static Pos up_right
        {
            get { return new Pos(1, 1); }
        }

        public static Pos down_left
        {
            get { return new Pos(-1, -1); }
        }

        public static Pos down_right
        {
            get { return new Pos(1, -1); }
        }

        public override string ToString()
        {
            return string.Format($"({x},{y}))");
        }

        public static bool operator ==(Pos me, Pos other)
        {
            return me.x == other.x && me.y == other.y;
        }

        public static bool operator !=(Pos me, Pos other)
        {
            return !(me == other);
        }

        // 绝对值和
        public static float Distance(Pos p1, Pos p2)
        {
            // Manhattan distance: from (1,2) to (4,-2) gives 3 + 4 = 7.
            return Math.Abs(p1.x - p2.x) + Math.Abs(p1.y - p2.y);
        }

        public static int Distance(int x1, int y1, int x2, int y2)
        {
            return Math.Abs(x1 - x2) + Math.Abs(y1 - y2);
        }

        public static int DistanceXOrY(int x1, int y1, int x2, int y2)
        {
            // Chebyshev distance, where a diagonal step counts as one: from (1,2) to (4,-2) gives
            // max(3, 4) = 4.
            return Math.Max((int)Math.Abs(x1 - x2), (int)Math.Abs(y1 - y2));
        }

        public static Pos operator +(Pos p1, Pos p2)
        {
            return new Pos(p1.x + p2.x, p1.y + p2.y);
        }

        public static Pos operator -(Pos p1, Pos p2)
        {
            return new Pos(p1.x - p2.x, p1.y - p2.y);
        }

        public static Pos operator *(Pos p1, Pos p2)
        {
            // Component-wise product, e.g. (2,3) * (1,-1) = (2,-3), so multiplying by (1,-1)
            // mirrors a point across the x axis.
            return new Pos(p1.x * p2.x, p1.y * p2.y);
        }

        /// <summary>
        /// 单独对xy进行缩放， 用于实现矩阵扩张
        /// </summary>
        /// <param name="p"></param>
        /// <param name="scale"></param>
        /// <returns></returns>
        public static Pos operator *(Pos p, int scale)
        {
            return new Pos(p.x * scale, p.y * scale);
        }

        public override bool Equals(object obj)
        {
            // Unboxes obj directly, so a null or non-Pos argument throws instead of returning
            // false.
            return this == (Pos)obj;
        }

        // override object.GetHashCode
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
