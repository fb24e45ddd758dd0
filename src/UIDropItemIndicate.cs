/*
 * Points screen-edge markers from the player toward actors announced through EventHub. Tips are
 * pooled: a hidden tip is reinitialised before a new prefab is created. Tips end when their actor
 * is destroyed or the battle ends, and subscriptions are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    public class UIDropItemIndicate : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        
        private List<ScreenEdgeTips> Tips = new List<ScreenEdgeTips>();
        
        private void Awake()
        {
            SingletonObj<EventHub>.I.OnShowActorSceenEdge += OnShowActorSceenEdge;
            SingletonObj<EventHub>.I.OnBattleEndLogic += OnBattleEnd;
            SingletonObj<EventHub>.I.OnAfterAtorDestory += OnAfterAtorDestory;
        }

        /// <summary>
        /// Only the first tip targeting the destroyed actor is ended.
        /// </summary>
        private void OnAfterAtorDestory(ActorObj obj)
        {
            foreach (var tip in Tips)
            {
                if (tip.toItem == obj)
                {
                    tip.End();
                    return;
                }
            }
        }

        private void OnBattleEnd()
        {
            foreach (var tip in Tips)
            {
                tip.End();
            }
        }

        private void OnDestroy()
        {
            SingletonObj<EventHub>.I.OnShowActorSceenEdge -= OnShowActorSceenEdge;
            SingletonObj<EventHub>.I.OnBattleEndLogic -= OnBattleEnd;
            SingletonObj<EventHub>.I.OnAfterAtorDestory -= OnAfterAtorDestory;
        }

        private void OnShowActorSceenEdge(ActorObj actorObj)
        {
            // A marker needs both a current map scene and the player's object; without either, no
            // tip is created.
            if (MapSceneManager.CurMapScene == null)
            {
                return;
            }
            var playObj = MapSceneManager.CurMapScene.GetActorObj(Player.GetPlayer());
            if (playObj == null)
            {
                Debug.Log($"null playerobj when OnShowActorSceenEdge {actorObj.Actor.TID}");
                return;
            }

            // The first hidden tip is reused, and a new tip is instantiated and added to the pool
            // only when none is hidden.
            foreach (var tip in Tips)
            {
                if (tip.Hide)
                {
                    tip.Init(playObj, actorObj, rectTransform);
                    return;
                }
            }
            var newTip = AssetManager.GetScreenTipsPrefabs(true, transform).GetComponent<ScreenEdgeTips>();
            newTip.Init(playObj, actorObj, rectTransform);
            Tips.Add(newTip);
        }
    }
}
