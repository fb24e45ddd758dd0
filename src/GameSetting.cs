/*
 * Holds one shared settings object whose resolution starts at W960_H540; its Sync lists no fields
 * between BeginSync and EndSync.
 */
using Swift;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Dradavio
{
    public class GameSetting : SerializableData
    {
        public static GameSetting Instance = new GameSetting();

        public GameResolution Resolution = GameResolution.W960_H540;

        protected override void Sync()
        {
            BeginSync();

            EndSync();
        }
    }
}
