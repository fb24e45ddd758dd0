/*
 * Places the player just outside a door actor and adds them to the actor manager. DoorInfo.Value
 * picks the door direction and must be set before Effect runs.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Dradavio
{
    public class EnterDoorPosSkill : MapActorFuncs
    {
        public KeyValuePair<Vector2Int,int> DoorInfo;
        public EnterDoorPosSkill(Actor actor) : base(actor)
        {
        }

        public CreateActorType CreateActorType {
            get {
                return CreateActorType.Player;
            }
        }

        public void Effect()
        {
            //主角入场动作
            var player = Player.GetPlayer();
            //计算入门点
            var dir = MapUnitHelper.GridLoopsDir()[DoorInfo.Value];
            var Dist = 1.5f;
            // The player is set 1.5 units against the door direction. A door at (5,2) with dir
            // (1,0) gives (3.5,2).
            player.Pos = new Pos(Owner.Pos.x-dir.x*Dist,Owner.Pos.y-dir.y*Dist);
            SingletonObj<ActorManager>.I.AddActor(player,null);
        }
    }
}
