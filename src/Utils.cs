/*
 * Static helpers for grid and vector conversions, rotations, one-dimensional span tests used by
 * the geometry code, enum listing and Roman numerals. Project reduces points to a (min, max) span
 * along an axis, and Intersect compares two spans. CheckRectanglesToAxis combines the two for a
 * single axis.
 */
using Dradavio;
using Dradavio.Geometry;
using System;
using UnityEngine;

namespace Dradavio {
    public static class Utils {

        #region Transformations: Vector3, Pos, Dir

        public static Vector2 ToV2(this Pos pos) => new Vector2(pos.x, pos.y);
        public static Vector3 ToV3(this Pos pos) => new Vector3(pos.x, pos.y, 0);
        public static Vector3 ToV3(this Pos pos, float z) => new Vector3(pos.x, pos.y, z);

        public static Pos ToPos(this Vector3 v3) => new Pos(v3.x, v3.y);
        public static Pos ToPos(this Vector2 v2) => ToPos((Vector3)v2);

        /// <summary>
        /// Snaps each component to its sign, so any nonzero vector maps to one of eight directions;
        /// for example (0.2, -3) becomes (1, -1), DownRight. A zero vector matches none of them, is
        /// written to the console and yields Right.
        /// </summary>
        public static Dir ToDir(this Vector3 v3) {
            v3.z = 0;
            if (v3.x > 0) v3.x = 1;
            else if (v3.x < 0) v3.x = -1;

            if (v3.y > 0) v3.y = 1;
            else if (v3.y < 0) v3.y = -1;

            if (v3 == Vector3.up) return Dir.Up;
            if (v3 == Vector3.down) return Dir.Down;
            if (v3 == Vector3.left) return Dir.Left;
            if (v3 == Vector3.right) return Dir.Right;
            if (v3.x == -1 && v3.y == 1) return Dir.UpLeft;
            if (v3.x == 1 && v3.y == 1) return Dir.UpRight;
            if (v3.x == -1 && v3.y == -1) return Dir.DownLeft;
            if (v3.x == 1 && v3.y == -1) return Dir.DownRight;
            Console.WriteLine("To dir error : vector is wrong " + v3.ToString());
            return Dir.Right;
        }

        public static Dir ToDir(this Vector2 v2) => ToDir((Vector3)v2);

        /// <summary>
        /// Diagonals come back as (±1, ±1), which is not unit length. An unlisted value gives zero.
        /// </summary>
        public static Vector3 ToV3(this Dir dir) {
            if (dir == Dir.Up) return Vector3.up;
            if (dir == Dir.Down) return Vector3.down;
            if (dir == Dir.Left) return Vector3.left;
            if (dir == Dir.Right) return Vector3.right;
            if (dir == Dir.UpLeft) return new Vector3(-1, 1);
            if (dir == Dir.UpRight) return new Vector3(1, 1);
            if (dir == Dir.DownLeft) return new Vector3(-1, -1);
            if (dir == Dir.DownRight) return new Vector3(1, -1);
            return Vector3.zero;
        }

        /// <summary>
        /// The default shares the DownRight branch, so any unlisted Dir steps down-right.
        /// </summary>
        public static Pos NextPos(this Pos pos, Dir dir) {
            Pos p = pos;
            switch (dir) {
                case Dir.Up:
                    p.y += 1;
                    break;
                case Dir.Down:
                    p.y -= 1;
                    break;
                case Dir.Left:
                    p.x -= 1;
                    break;
                case Dir.Right:
                    p.x += 1;
                    break;

                case Dir.UpLeft:
                    p.x -= 1;
                    p.y += 1;
                    break;
                case Dir.UpRight:
                    p.x += 1;
                    p.y += 1;
                    break;
                case Dir.DownLeft:
                    p.x -= 1;
                    p.y -= 1;
                    break;
                case Dir.DownRight:
                default:
                    p.x += 1;
                    p.y -= 1;
                    break;
            }
            return p;
        }

        /// <summary>
        /// Adds 0.3 on each affected axis, so diagonal points lie about 0.42 from the cell center.
        /// Unlisted values behave like DownRight.
        /// </summary>
        public static Vector2 GetSidePosition(this Pos pos, Dir dir) {
            Vector2 v = new Vector2(pos.x, pos.y);
            switch (dir) {
                case Dir.Up:
                    v.y += 0.3f;
                    break;
                case Dir.Down:
                    v.y -= 0.3f;
                    break;
                case Dir.Left:
                    v.x -= 0.3f;
                    break;
                case Dir.Right:
                    v.x += 0.3f;
                    break;

                case Dir.UpLeft:
                    v.x -= 0.3f;
                    v.y += 0.3f;
                    break;
                case Dir.UpRight:
                    v.x += 0.3f;
                    v.y += 0.3f;
                    break;
                case Dir.DownLeft:
                    v.x -= 0.3f;
                    v.y -= 0.3f;
                    break;
                case Dir.DownRight:
                default:
                    v.x += 0.3f;
                    v.y -= 0.3f;
                    break;
            }
            return v;
        }

        /// <summary>
        /// Both bounds are inclusive, and z is untouched.
        /// </summary>
        public static Vector3 Clamp(this Vector3 v3, Rect rect) {
            if (v3.x < rect.x) { v3.x = rect.x; }
            if (v3.x > rect.x + rect.width) { v3.x = rect.x + rect.width; }
            if (v3.y < rect.y) { v3.y = rect.y; }
            if (v3.y > rect.y + rect.height) { v3.y = rect.y + rect.height; }
            return v3;
        }

        #endregion

        #region Transformations: Affine Transformation

        /// <summary>
        /// With left = true the vector turns 90 degrees counterclockwise, so (1, 0) becomes (0, 1);
        /// with false it turns clockwise to (0, -1).
        /// </summary>
        public static Vector2 Normal(this Vector2 v2, bool left = true)
            => new Vector2(v2.y * (left ? -1 : 1), v2.x * (left ? 1 : -1));

        /// <summary>
        /// Takes degrees, and positive values rotate counterclockwise: (1, 0) by 90 gives about (0,
        /// 1).
        /// </summary>
        public static Vector2 Rotate(this Vector2 v2, float degree) {
            float rad = degree / 360f * 2 * Mathf.PI;
            return new Vector2(
                (float)(v2.x * Mathf.Cos(rad) - v2.y * Mathf.Sin(rad)),
                (float)(v2.x * Mathf.Sin(rad) + v2.y * Mathf.Cos(rad))
            );
        }

        /// <summary>
        /// Rotates around the z axis and keeps z.
        /// </summary>
        public static Vector3 Rotate(this Vector3 v3, float degree) {
            float rad = degree / 360f * 2 * Mathf.PI;
            return new Vector3(
                (float)(v3.x * Mathf.Cos(rad) - v3.y * Mathf.Sin(rad)),
                (float)(v3.x * Mathf.Sin(rad) + v3.y * Mathf.Cos(rad)),
                v3.z );
        }

        #endregion

        #region Transformations: Project 1D Segment

        /// <summary>
        /// The intervals are closed, so touching spans such as (0, 2) and (2, 5) intersect. The
        /// (float.MaxValue, float.MinValue) span that Project returns for no points never
        /// intersects a finite span.
        /// </summary>
        public static bool Intersect((float min, float max) s1, (float min, float max) s2) {
            return !(s1.min > s2.max || s1.max < s2.min);
        }

        /// <summary>
        /// Starts from an inverted span so that the first point sets both ends.
        /// </summary>
        public static (float min, float max) Project(Vector2 axis, params Vector2[] ps) {
            (float min, float max) s = (float.MaxValue, float.MinValue);
            foreach (Vector2 p in ps) {
                float v = Project(p, axis);
                if (v < s.min)
                    s.min = v;
                if (v > s.max)
                    s.max = v;
            }
            return s;
        }

        /// <summary>
        /// Passes each point through trans first, so callers can project relative to another origin
        /// without building a new array.
        /// </summary>
        public static (float min, float max) Project(Vector2 axis, Vector2[] ps, Func<Vector2, Vector2> trans) {
            (float min, float max) s = (float.MaxValue, float.MinValue);
            foreach (Vector2 p in ps) {
                float v = Project(trans(p), axis);
                if (v < s.min)
                    s.min = v;
                if (v > s.max)
                    s.max = v;
            }
            return s;
        }

        /// <summary>
        /// Divides by the axis length, so the axis need not be unit: p = (3, 4) with axis = (2, 0)
        /// gives 3.
        /// </summary>
        public static float Project(Vector2 p, Vector2 axis) {
            return Vector2.Dot(p, axis) / axis.magnitude;
        }

        /// <summary>
        /// A false result means the axis separates the two point sets.
        /// </summary>
        public static bool CheckRectanglesToAxis(Vector2 axis, Vector2[] ps0, Vector2[] ps1) {
            var s0 = Project(axis, ps0);
            var s1 = Project(axis, ps1);
            return Intersect(s0, s1);
        }

        #endregion

        #region Enum Array

        /// <summary>
        /// Produces one value per name from Enum.GetNames, so two names that share a value give
        /// that value twice.
        /// </summary>
        public static T[] EnumArray<T>() where T : Enum
            => Swift.FC.Map(Enum.GetNames(typeof(T)), n => (T)Enum.Parse(typeof(T), n));

        #endregion

        #region Roman

        /// <summary>
        /// Works greedily, taking the largest value that fits, and treats subtractive pairs as
        /// their own steps. For example, 1994 gives M, CM, XC, IV, which is MCMXCIV. Zero or
        /// negative input yields an empty string.
        /// </summary>
        public static string ToRoman(this int num) {
            int[] arr = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] rom = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            string roman = "";
            for (int i = 0; i < arr.Length && num > 0; i++) {
                while (num >= arr[i]) {
                    num -= arr[i];
                    roman += rom[i];
                }
            }

            return roman;
        }

        /// <summary>
        /// Numbers 1 to 10 map to single Roman numeral characters, such as 4 to Ⅳ. Larger numbers
        /// fall back to ToRoman, so 12 gives XII, and zero or negative numbers return their decimal
        /// text.
        /// </summary>
        public static string ToRomanSingle(this int num) {
            string[] rom = { "Ⅰ", "Ⅱ", "Ⅲ", "Ⅳ", "Ⅴ", "Ⅵ", "Ⅶ", "Ⅷ", "Ⅸ", "Ⅹ" };
            if (num <= 0) return num.ToString();
            if (num > rom.Length) return ToRoman(num);
            else return rom[num - 1];
        }

        #endregion

    }
}
