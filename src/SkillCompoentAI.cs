/*
 * When map creation completes, fetches the player, places it at the centre of the current map and
 * adds it to ActorManager.
 */
using UnityEngine;


namespace Dradavio
{
    public class SkillCompoentAI : SkillComponent
    {
        public override void Init()
        {
            SingletonObj<EventHub>.I.OnMapCreateCompleted += EnterDoorPos;
        }

        void EnterDoorPos()
        {
            var player = Player.GetPlayer();
            // The centre is half the width and half the height; a 20 by 11 map gives (10, 5.5).
            player.Pos = new Pos(MapSceneManager.CurMapScene.MapData.Width / 2.0f, MapSceneManager.CurMapScene.MapData.Height / 2.0f);
            SingletonObj<ActorManager>.I.AddActor(player);
        }
    }
}
