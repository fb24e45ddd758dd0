/*
 * Generates random points with Poisson-disk sampling. Generate seeds one random point, then keeps
 * picking a random active point and tries up to Attempts candidates in the ring between minDist
 * and twice minDist around it. Add records each accepted point in the result list, the active list
 * and a background grid. IsFar checks a candidate only against the grid cells near it. An active
 * point is retired once all its tries fail, and sampling ends when none is left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public static class PoissonDiskSampleUtils
    {
        /// <summary>
        /// Tries per active point before it is retired.
        /// </summary>
        private const int Attempts = 30;

        /// <summary>
        /// Points in the square [0, size) x [0, size), no two closer than minDist, spread until no
        /// more fit (Bridson's method). Uses UnityEngine.Random.
        /// </summary>
        public static List<Vector2> Generate(float minDist, float size)
        {
            var points = new List<Vector2>();
            // A non-positive distance or size gives an empty list.
            if (minDist <= 0 || size <= 0)
            {
                return points;
            }
            // A cell of side minDist/√2 can hold at most one point, so a neighbour check only needs
            // the 5x5 cells around a candidate.
            float cell = minDist / Mathf.Sqrt(2);
            // For example, minDist 2 and size 10 give cell ≈ 1.414 and n = ceil(7.07) = 8, so the
            // grid is 8 x 8.
            int n = Mathf.CeilToInt(size / cell);
            var grid = new int[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // -1 marks an empty cell, because point indices start at 0.
                    grid[i, j] = -1;
                }
            }

            var active = new List<int>();
            Add(new Vector2(Random.Range(0f, size), Random.Range(0f, size)), points, active, grid, cell, n);
            while (active.Count > 0)
            {
                int a = Random.Range(0, active.Count);
                Vector2 center = points[active[a]];
                bool found = false;
                for (int k = 0; k < Attempts; k++)
                {
                    float angle = Random.Range(0f, Mathf.PI * 2);
                    // A radius of at least minDist keeps the candidate far enough from its own
                    // center, while the 2·minDist cap keeps it close by.
                    float r = Random.Range(minDist, minDist * 2);
                    var p = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * r;
                    // A candidate outside the square still uses up one of the Attempts.
                    if (p.x < 0 || p.y < 0 || p.x >= size || p.y >= size)
                    {
                        continue;
                    }
                    if (IsFar(p, points, grid, cell, n, minDist))
                    {
                        Add(p, points, active, grid, cell, n);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Only the active entry is removed; the point stays in the result and in the
                    // grid.
                    active.RemoveAt(a);
                }
            }
            return points;
        }

        private static void Add(Vector2 p, List<Vector2> points, List<int> active, int[,] grid, float cell, int n)
        {
            points.Add(p);
            active.Add(points.Count - 1);
            // The clamp keeps the cell index inside the grid for points at the upper edge. One
            // index per cell is enough, because a cell's diagonal equals minDist.
            grid[Mathf.Min((int)(p.x / cell), n - 1), Mathf.Min((int)(p.y / cell), n - 1)] = points.Count - 1;
        }

        private static bool IsFar(Vector2 p, List<Vector2> points, int[,] grid, float cell, int n, float minDist)
        {
            int cx = Mathf.Min((int)(p.x / cell), n - 1);
            int cy = Mathf.Min((int)(p.y / cell), n - 1);
            // A point closer than minDist can lie up to two cells away, since minDist is √2 cells.
            // The range is clipped at the grid borders.
            for (int i = Mathf.Max(0, cx - 2); i <= Mathf.Min(n - 1, cx + 2); i++)
            {
                for (int j = Mathf.Max(0, cy - 2); j <= Mathf.Min(n - 1, cy + 2); j++)
                {
                    int idx = grid[i, j];
                    // Squared lengths avoid a square root. A point exactly minDist away counts as
                    // far enough.
                    if (idx >= 0 && (points[idx] - p).sqrMagnitude < minDist * minDist)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
