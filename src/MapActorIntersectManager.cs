/*
 * Tracks pairs of actors that touch, each with Enter/Stay/Exit/Delete flags. TryAddIntersect marks
 * a known live pair as staying or adds a new pair in the Enter state. Deleted entries are skipped
 * when matching, so a pair that touches again gets a new entry.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public class MapActorIntersectManager
    {
        private MapScene mapScene;

        public HashSet<ActorIntersect> actorIntersects;

        public void Init(MapScene map)
        {
            mapScene = map;

            // The hash code is the reference hash, so Add does not merge equal pairs; the scan in
            // TryAddIntersect is what finds them.
            actorIntersects = new HashSet<ActorIntersect>();
        }

        private void TryAddIntersect(Actor a0, Actor a1)
        {
            foreach (var item in actorIntersects)
            {
                // A deleted entry is never reused, even for the same two actors.
                if (item.Delete) continue;
                // Order does not matter: (a, b) matches an entry stored as (b, a).
                if (item.Contains(a0, a1))
                {
                    item.SignStay();
                    return;
                }
            }

            actorIntersects.Add(new ActorIntersect(a0, a1));
        }

        public class ActorIntersect
        {
            public Actor Actor0;
            public Actor Actor1;

            public bool Enter;
            public bool Stay;
            public bool Exit;
            public bool Delete;

            private int count;

            public ActorIntersect(Actor a0, Actor a1)
            {
                Actor0 = a0;
                Actor1 = a1;

                // A new pair starts in Enter, with its exit counter at zero.
                Enter = true;
                Stay = false;
                Exit = false;
                Delete = false;
                count = 0;
            }

            public void SignStay()
            {
                Enter = false;
                Stay = true;
                Exit = false;
                Delete = false;
            }

            /// <summary>
            /// Exit is signalled only on every second call; the counter then returns to zero, e.g.
            /// calls 1 and 2 exit once, 3 and 4 exit again.
            /// </summary>
            public void ExitContaisCount()
            {
                count++;
                if (count == 2)
                {
                    count = 0;
                    SignExit();
                }
            }

            public void SignExit()
            {
                Enter = false;
                Stay = false;
                Exit = true;
                // Exit also sets Delete, so the entry is skipped by later matching.
                Delete = true;
            }

            /// <summary>
            /// Marks the entry for removal without raising Exit.
            /// </summary>
            public void SignDelete()
            {
                Enter = false;
                Stay = false;
                Exit = false;
                Delete = true;
            }

            public bool Contains(Actor a)
            {
                return Actor0 == a || Actor1 == a;
            }

            public bool Contains(Actor a0, Actor a1)
            {
                return Actor0 == a0 && Actor1 == a1 || Actor0 == a1 && Actor1 == a0;
            }

            public override bool Equals(object obj)
            {
                ActorIntersect temp = obj as ActorIntersect;
                // Equal when both hold the same two actors in either order.
                return !ReferenceEquals(temp, null)
                    && (temp.Actor0 == Actor0 && temp.Actor1 == Actor1
                    || temp.Actor1 == Actor0 && temp.Actor0 == Actor1);
            }

            public static bool operator ==(ActorIntersect ai0, ActorIntersect ai1)
            {
                return ai0.Equals(ai1);
            }

            public static bool operator !=(ActorIntersect ai0, ActorIntersect ai1)
            {
                return !ai0.Equals(ai1);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override string ToString()
            {
                // Names come from each actor's Csv row.
                return string.Format("Actor Intersect between {0} with {1}.\nEnter:{2} Stay:{3} Exit:{4} Delete:{5}"
                , Actor0.Csv.name, Actor1.Csv.name, Enter, Stay, Exit, Delete);
            }
        }
    }
}
