/*
 * Loads, caches, shows and hides UI screens under two canvases and keeps their draw order and the
 * game's time freeze in step. Init must run first: it stores the general and tip canvases, which
 * ShowUIContent, LoadUIContent and UpdateUILayer read, and subscribes game events that open
 * specific screens. Screens are created once per id and kept in UIContainer; showing one moves it
 * to the end of its parent's children, and every show, hide or destroy ends in UpdateUILayer,
 * which reassigns sort orders and picks TopUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class UIManager
    {
        /// <summary>
        /// Single shared instance created with the class; the canvases stay null until Init.
        /// </summary>
        public static UIManager Instance = new UIManager();
        
        public Transform[] Canvases;

        public Transform GeneralCanvas { get; private set; }
        public Transform TipCanvas { get; private set; }
        
        public void Init(Transform gen, Transform tip)
        {
            GeneralCanvas = gen;
            TipCanvas     = tip;
            
            Canvases = new[] { GeneralCanvas, TipCanvas };

            EventHub.I.OnBattleResult  += (win, autoShowHintObj) =>
            {
                ShowUIContent<UIGameResult>("UIGameResult").ShowWin(win, autoShowHintObj);
            };
            EventHub.I.OnShowUIBattleResultHintKey  += () =>
            {
                ShowUIContent<UIGameResult>("UIGameResult").ShowHintObj();
            };
            EventHub.I.OnBattleStart += (_) => ShowUIContent<UICombatStage>("UICombatStage").ShowUI();
            EventHub.I.OnPlayerInitialSkill += (skills) =>
            {
                ShowUIContent<UISelectReward>("UISelectReward").ShowInitialSkill(skills);
            };
            EventHub.I.OnPlayerUpgradeReward += (skills, chance) =>
            {
                ShowUIContent<UISelectReward>("UISelectReward").ShowSkillReward(skills, chance);
            };
            EventHub.I.OnChestRewardForSelect += (potions, type, b, idx, cbc) =>
            {
                ShowUIContent<UISelectReward>("UISelectReward").ShowChestReward(potions, type, b, idx, cbc);
            };
            EventHub.I.OnActorSkillOverflow += skills =>
            {
                ShowUIContent<UISelectReward>("UISelectReward").ShowActorSkillsRetain(skills);
            };
            // Three outcomes: with nothing looted or remaining and no skill node choices pending,
            // the lobby opens; any looted or remaining level rewards open the level reward screen
            // first; otherwise only skill node choices remain, and PlayerManager hands them out.
            EventHub.I.OnWaitForNextLevel += () =>
            {
                var p = Player.GetPlayer();
                if (p.LevelLooted.Count == 0 && p.LevelRemained.Count == 0 && p.LevelUpSkillNodeSelectChance == 0 && p.PassLevelSkillNodeSelectChance == 0)
                {
                    ShowUIContent<UILobby>("UILobby").ShowUI();
                }
                else if (p.LevelLooted.Count > 0 || p.LevelRemained.Count > 0)
                {
                    ShowUIContent<UILevelReward>("UILevelReward").ShowUI();
                }
                else
                {
                    PlayerManager.I.ProvideSkillNodeRewardRemainds();
                }
                
            };
            EventHub.I.OnPurchaseSkillNodeSelection += nodes =>
            {
                ShowUIContent<UISelectSkillNodeReward>("UISelectSkillNodeReward").ShowUI(nodes, UISelectSkillNodeReward.Mode.Purchase);
            };
            EventHub.I.OnReceiveLevelUpReward += nodes =>
            {
                ShowUIContent<UISelectSkillNodeReward>("UISelectSkillNodeReward").ShowUI(nodes, UISelectSkillNodeReward.Mode.LevelUpReward);
            };
            EventHub.I.OnReceivePassLevelReward += nodes =>
            {
                ShowUIContent<UISelectSkillNodeReward>("UISelectSkillNodeReward").ShowUI(nodes, UISelectSkillNodeReward.Mode.PassLevel);
            };
        }
        
        // 如果指定了Transform就放在指定Transform下，否则按层级使用对应的Canvas
        // 如果UI已经存在，则激活并更新其UI层
        public T ShowUIContent<T>(string id, UILayerType uiLayerType = UILayerType.General, Transform parent = null) where T : UIMain
        {
            // An explicit parent wins; otherwise the layer picks the canvas.
            if (parent == null)
            {
                switch (uiLayerType)
                {
                    case UILayerType.General:
                        parent = GeneralCanvas;
                        break;
                    case UILayerType.Tip:
                        parent = TipCanvas;
                        break;
                }
            }
                
            // A cached screen is only reactivated and keeps its existing parent, so parent and
            // layer matter only when the id is first loaded.
            if (UIContainer.TryGetValue(id, out var ui))
            {
                ui.gameObject.SetActive(true);
            }
            else
            {
                ui                = LoadUIContent<T>(id, parent);
                UIContainer[id] = ui;
                // GetComponentInParent also checks parent itself, so the canvas can be the parent.
                ui.AddUICanvas(parent.GetComponentInParent<Canvas>());
            }
            ui.transform.SetAsLastSibling();
            UpdateUILayer();
            // Returns null if the screen cached under id is not a T.
            return ui as T;
        }
        
        public void HideUIContent(UIMain ui)
        {
            ui.gameObject.SetActive(false);
            UpdateUILayer();
        }
        
        //根据类型隐藏第一个找到的UI
        public void HideUIContent(Type T)
        {
            // Compares exact runtime type, so subclasses do not match; the first match in
            // dictionary order is hidden.
            foreach (var pair in UIContainer)
            {
                if (pair.Value.GetType() == T)
                {
                    HideUIContent(pair.Value);
                    break;
                }
            }
        }

        public void HideUIContent<T>() where T : UIMain
        {
            foreach (var pair in UIContainer)
            {
                // Unlike the Type overload, is T also matches subclasses.
                if (pair.Value is T)
                {
                    HideUIContent(pair.Value);
                    break;
                }
            }
        }
        
        public void HideAllUIContent()
        {
            foreach (var pair in UIContainer)
            {
                // Each hide already updates layers; the final call also covers an empty container.
                HideUIContent(pair.Value);
            }
            UpdateUILayer();
        }
        
        
        //该容器用来储存UI
        private Dictionary<string, UIMain> UIContainer = new ();
        
        //根据id加载UI
        public T LoadUIContent<T>(string id, Transform parent = null) where T : UIContent
        {
            // Checks that the prefab carries T before instantiating, so a wrong id creates no
            // instance and returns null.
            var prefab = AssetManager.LoadUIPrefabs(id, false, parent);
            var prefabComponent = prefab?.GetComponent<T>();
            if (prefabComponent == null)
                return default;
            
            var preUI = UnityEngine.Object.Instantiate(prefab);
            var ui    = preUI.GetComponent<T>();
            if (ui == null)
                return default;
            
            // Falls back to the general canvas. Screens loaded directly here are not stored in
            // UIContainer, so ShowUIContent and the hide methods do not see them.
            if(parent == null)
                parent = GeneralCanvas;

            preUI.SetActive(true);
            InitContent(ui, parent);
            return ui;
        }
        
        // 初始化UI，调整位置和大小为正常界面大小
        private void InitContent(UIContent UI, Transform parent)
        {
            var trans = UI.transform;
            // The local transform is reset after reparenting so the instance sits at the parent's
            // origin wherever it was spawned.
            trans.SetParent(parent);
            trans.localScale    = Vector3.one;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
 
            // Zero anchoredPosition and sizeDelta make a stretch-anchored rect fill the canvas;
            // other parents keep the prefab's size.
            if (parent == GeneralCanvas || parent == TipCanvas)
            {
                var rectTrans = trans.GetComponent<RectTransform>();
                rectTrans.anchoredPosition = Vector2.zero;
                rectTrans.sizeDelta        = Vector2.zero;
            }
        }
        
        public T GetUIContent<T>() where T : UIMain
        {
            // Includes inactive screens and returns the first T in dictionary order, or null.
            foreach (var pair in UIContainer.Values)
            {
                if (pair is T ui)
                {
                    return ui;
                }
            }

            return null;
        }
        
        
        
        public void DestoryUIContent<T>(string n) where T : UIMain
        {
            // An unknown id does nothing.
            if (!UIContainer.TryGetValue(n, out var ui))
            {
                return;
            }
            
            UIContainer.Remove(n);
            UnityEngine.Object.Destroy(ui.gameObject);

            UpdateUILayer();
        }
        
        public UIMain TopUI { get; private set; } 
        public UIMain FrameTopUI { get; private set; } 
        
        private void UpdateUILayer()
        {
            TopUI = null;
            //调整相对图层
            for (int i = 0; i < GeneralCanvas.childCount; i++)
            {
                // Each UIMain child gets its sibling index as its sort order, inactive ones
                // included, so the last sibling draws on top; children of TipCanvas are not
                // touched.
                var ui = GeneralCanvas.GetChild(i).GetComponent<UIMain>();
                if (ui == null)
                    continue;
                
                ui.AjustCanvasSortingOrder(i);
            }

            //找到最顶层的UI
            for (int i = GeneralCanvas.childCount - 1; i >= 0; i--)
            {
                // Scans from the last child down; the first active child decides TopUI, which is
                // null if that child has no UIMain or if no child is active.
                var child = GeneralCanvas.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;

                // Time keeps running only when TopUI is UICombatStage; a result screen above the
                // stage, or no screen at all, freezes it.
                TopUI = child.GetComponent<UIMain>();
                break;
            }
            
            //这里逻辑有点重复了，但是为了结构清晰让我重复一下吧
            GameDriver.I.SetTimeFreeze(TopUI is not UICombatStage);
        } 
    }
}
