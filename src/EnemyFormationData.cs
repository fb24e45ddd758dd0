using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// 敌人阵型
    /// One wave's formation (Assets/Configs/EnemyFormations/&lt;name&gt;.asset): the actors to spawn, each
    /// with its offset from the spawn point, and whether the wave is a boss wave.
    /// </summary>
    public class EnemyFormationData : ScriptableObject
    {
        [Serializable]
        public class EnemyInfo
        {
            /// <summary>
            /// Actor.csv tid.
            /// </summary>
            public int ID;
            public Vector2 Position;
        }

        public List<EnemyInfo> EnemyFormations = new List<EnemyInfo>();
        public bool BossFormation;
    }
}
