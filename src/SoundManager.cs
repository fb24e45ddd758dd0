/*
 * Persistent audio hub. It forwards background music calls to BGMPlayer, plays sound effects
 * through pooled SoundEffectPlayers, and picks AudioMixer groups by sound type and name. Battle
 * events from EventHub trigger skill node sounds, but only for nodes in nearestNodes, a set
 * rebuilt in LateUpdate after a brain connection changes. A per-name limiter of three countdown
 * slots, decremented in OnUpdate, throttles repeated skill, hurt and death sounds. The
 * AudioListener is muted while the application lacks focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Swift;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace Dradavio
{

    public class SoundManager : MonoBehaviour, IUpdate
    {
        [SerializeField]
        private BGMPlayer BGMPlayer;

        [SerializeField]
        private Transform SETrans;

        public Transform SoundEffectTrans => SETrans;

        [SerializeField]
        private AudioMixer AudioMixer;

        [SerializeField]
        private AudioMixerGroup DefaultAudioMixerGroup;

        public static SoundManager Instance { get; private set; }

        float global_volume;

        void Awake()
        {
            // The listener volume at startup is what regaining focus restores.
            global_volume = AudioListener.volume;
            DontDestroyOnLoad(this);
            Instance = this;
            SingletonObj<EventHub>.I.OnBulletAdd += OnBulletAdd;
            SingletonObj<EventHub>.I.OnMeleeAttack += OnMeleeAttack;
            SingletonObj<EventHub>.I.OnAddAreaObj += OnAddAreaObj;
            SingletonObj<EventHub>.I.OnAfterActorBorn += OnAfterActorBorn;
            SingletonObj<EventHub>.I.OnBuffExplode += OnBuffExplode;
            SingletonObj<EventHub>.I.StopAllSE += OnStopAllSE;
            SingletonObj<EventHub>.I.OnConnectToBrain += OnConnectToBrain;
            SingletonObj<EventHub>.I.OnDisconnectFromBrain += OnDisconnectFromBrain;
            SingletonObj<EventHub>.I.OnAddActorRaySkill += OnAddActorRaySkill;
            SingletonObj<EventHub>.I.OnApplicationFocusChanged += OnApplicationFocusChanged;
            this.RegUpdate(true);
        }

        private void LateUpdate()
        {
            // Connection events only set a flag, so several changes in one frame cause a single
            // rebuild here.
            if (needCheckNearestNode)
                CheckNearestNode();
        }

        // 存储技能节点的音效状态
        private const float SEInterval = 0.1f;
        private const int SECountMax = 3;

        /// <summary>
        /// 以音效名key的计数池，每个音效的播放会转化成3个数字，同时最多播放3个，超出这个数量直到空出了才能再播放
        /// </summary>
        private Dictionary<string, float[]> countLimitedSEDic = new();
        /// <summary>
        /// Holds a name's duration from the first time it plays as a limited sound. Its presence is
        /// what makes CanPlaySkillSE check the slots.
        /// </summary>
        private Dictionary<string, float> limitedSEDurarion = new();

        public void OnUpdate(float f)
        {
            foreach (var item in countLimitedSEDic)
            {
                var arr = item.Value;
                for (int i = 0; i < arr.Length; i++)
                {
                    // Each running slot counts down by the value passed to OnUpdate and stops once
                    // it reaches zero or below, which marks it free.
                    if (arr[i] > 0)
                        arr[i] -= f;
                }
            }
        }

        private void OnApplicationFocusChanged(bool focus)
        {
            if (focus)
                AudioListener.volume = global_volume;
            else
                AudioListener.volume = 0;
        }

        public void PlayStartBgm()
        {

            BGMPlayer.PlayStartBgm();

        }

        public void PlayBattleBgm()
        {
            BGMPlayer.PlayBattleBgm();
        }

        public void StopStartBgm()
        {
            BGMPlayer.StopStartBgm();
        }

        public void StopBattleBgm()
        {
            BGMPlayer.StopBattleBgm();
        }

        public void StopBgm()
        {
            BGMPlayer.StopBgm();
        }

        public void SetBgmVolumeLow()
        {
            BGMPlayer.SetBgmVolumeLow();
        }

        public void SetBgmVolumeRecover()
        {
            BGMPlayer.RecoverBgmVolume();
        }

        public void PlaySE(string seName, bool freezeEnable = false)
        {
            // Get can return null, and then nothing plays.
            var player = ObjectPool<SoundEffectPlayer>.I.Get();
            if (player == null)
                return;
            player.PlayEffect(seName, freezeEnable);
        }


        public void PlaySEWithCountLimited(string seName, bool freezeEnable)
        {
            // Checked by the requested name before a player is taken. The player then records the
            // play under the loaded clip's name.
            if (!CanPlaySkillSE(seName))
                return;

            var player = ObjectPool<SoundEffectPlayer>.I.Get();
            if (player == null)
                return;
            player.PlaySEWithCountLimited(seName, freezeEnable);
        }


        private void PlaySkillNodeSE(string nodesoundName, string buffName)
        {
            if (string.IsNullOrEmpty(nodesoundName))
                return;

            var player = ObjectPool<SoundEffectPlayer>.I.Get();
            if (player == null)
                return;
            player.PlayerSkillNodeSE(nodesoundName, buffName);
        }

        public void StopAllSE()
        {
            var players = GetComponentsInChildren<SoundEffectPlayer>();
            foreach (var item in players)
            {
                // StopPlay ignores players that are idle or already finished.
                item.StopPlay();
            }
        }

        public void AddBtnClickSoundEffect(UnityEvent e, string tag)
        {
            // Each call adds another listener, so registering twice on one event plays the click
            // twice.
            e.AddListener(() => PlaySE("buttonclick", false));
        }

        public AudioMixerGroup FindMatchingGroup(CsvAudio csv)
        {
            return FindMatchingGroup(csv.res, csv.type);
        }

        public AudioMixerGroup FindMatchingGroup(string seName, AudioType type)
        {
            string typeName = null;
            switch (type)
            {

                case AudioType.BattleBgm:
                case AudioType.StartBgm:
                    typeName = "Bgm";
                    break;
                case AudioType.SoundEffect:
                    typeName = "SE";
                    break;
                case AudioType.None:
                default:
                    typeName = string.Empty;
                    break;
            }

            // Example: a sound effect named hit looks up Master/SE/hit. An unknown type or a path
            // with no match falls back to DefaultAudioMixerGroup, and with several matches the
            // first is used.
            var groups = AudioMixer.FindMatchingGroups($"Master/{typeName}/{seName}");
            if (string.IsNullOrEmpty(typeName) || groups.Length == 0)
                return DefaultAudioMixerGroup;

            return groups[0];
        }

        public void AddOnPlayLimitedSE(string seName, float f)
        {
            // The first recorded length for a name is kept, and later plays do not change it.
            if (!limitedSEDurarion.ContainsKey(seName))
            {
                limitedSEDurarion[seName] = f;
            }

            if (!countLimitedSEDic.ContainsKey(seName))
            {
                countLimitedSEDic[seName] = new float[SECountMax];
                // A new name starts with slot 0 running and slots 1 and 2 free.
                countLimitedSEDic[seName][0] = f;
            }
            else
            {
                var arr = countLimitedSEDic[seName];
                var index = arr.IndexOf(i => i <= 0);
                // When all three slots are still running nothing is recorded, and the calling
                // player goes on to play its clip regardless.
                if (index == -1)
                    return;
                arr[index] = f;
            }
        }

        public bool CanPlaySkillSE(string seName)
        {
            // Names never recorded by AddOnPlayLimitedSE are not limited. Once a name is recorded
            // both dictionaries hold it, so the slot lookup below finds it.
            if (!limitedSEDurarion.ContainsKey(seName))
                return true;

            var durarion = limitedSEDurarion[seName];

            var list = countLimitedSEDic[seName];
            foreach (var item in list)
            {
                if (item < 0)
                    continue;
                // A slot holds time left, so duration - item is how long ago that play began, and
                // a sound within 0.1 of a start is refused. Example: a 0.5 clip with a slot at
                // 0.45 gives 0.05 and is refused; at 0.38 it gives 0.12 and is allowed.
                if (durarion - item < SEInterval)
                    return false;
            }
            return true;
        }

        private void OnStopAllSE()
        {
            StopAllSE();
        }

        private void OnBuffExplode(ActorBuff ab)
        {
            PlayerSpicialSound(ab.ReleaseNode);
        }

        private void OnAddAreaObj(AreaEffect ae)
        {
            if (ae.areaSkill == null)
                return;

            if (ae.areaSkill.ReleaseNode == null)
                return;

            // Area effects play the sound of the release node's parent, not of the release node
            // itself.
            PlaySkillNodeSE(ae.areaSkill.ReleaseNode.ParentNode);
        }

        private void OnBulletAdd(BulletObj bo)
        {
            PlaySkillNodeSE(bo.SkillNode);
        }

        private void OnAfterActorBorn(ActorObj ao)
        {
            // A summon sound takes precedence, and the supplies sound plays only for actors
            // without a summon node.
            if (ao.Actor.SummonEffectNode != null)
            {
                PlaySkillNodeSE(ao.Actor.SummonEffectNode);
                return;
            }

            if (ao.Actor.SuppliesEffectNode != null)
                PlaySkillNodeSE(ao.Actor.SuppliesEffectNode);
        }

        private void OnMeleeAttack(MeleeEffectNode node, Actor arg2, Vector3 arg3, Vector3 arg4)
        {
            PlaySkillNodeSE(node);
        }

        private void OnAddActorRaySkill(ActorRaySkill ray)
        {
            // The explicit cast throws if the release node is not a SkillNode.
            PlaySkillNodeSE((SkillNode)ray.ReleaseNode);
        }


        private void PlaySkillNodeSE(SkillNode node)
        {
            if (node == null)
                return;
            // Nodes outside nearestNodes stay silent, so skill sounds are limited to the nodes
            // found by CheckNearestNode.
            if (!nearestNodes.Contains(node))
                return;
            var effect = CsvManager.Instance.GetCsvSkillNodeEffect(node.CsvSkillNode.basic_id);
            PlaySkillNodeSE(effect.trigger_sound, SkillNodeEx.GetMutationSuffix(node));
        }

        private void PlayerSpicialSound(SkillNode node)
        {
            if (node == null)
                return;
            if (!nearestNodes.Contains(node))
                return;
            var effect = CsvManager.Instance.GetCsvSkillNodeEffect(node.CsvSkillNode.basic_id);
            PlaySkillNodeSE(effect.spicial_sound, SkillNodeEx.GetMutationSuffix(node));
        }

        HashSet<SkillNode> nearestNodes = new();

        private void OnDisconnectFromBrain(Actor actor, SkillNode node, BrainNode brain)
        {
            needCheckNearestNode = true;
        }

        private void OnConnectToBrain(Actor actor, SkillNode node)
        {
            needCheckNearestNode = true;
        }

        // 遍历当前玩家大脑上接触点最近的接触点
        // 之后播放在这些节点范围内的音效
        private void CheckNearestNode()
        {
            var player = Player.GetPlayer();
            if (player == null)
                return;

            // The flag is cleared only once a player exists, so the rebuild is retried each
            // LateUpdate until then.
            needCheckNearestNode = false;

            nearestNodes.Clear();

            foreach (var brain in player.Brains)
            {
                var found = false;
                var slots = brain.CalculateSkillMap();

                // Slot 0 is skipped. Slots are walked from index 1 upward, and the walk stops at
                // the first slot holding any non-empty node with a trigger sound, after adding
                // every such node in that slot.
                for (int i = 1; i < slots.Length; i++)
                {
                    var list = slots[i];
                    for (int j = 0; j < list.Count; j++)
                    {
                        SkillNode skillNode = list[j].Item1;
                        if (!skillNode.IsEmpty() && !string.IsNullOrEmpty(CsvManager.Instance.GetCsvSkillNodeEffect(skillNode.CsvSkillNode.basic_id).trigger_sound))
                        {
                            nearestNodes.Add(skillNode);
                            found = true;
                        }
                    }
                    if (found)
                        break;
                }
            }
        }

        public void PlayHitSE(SkillNode node, Actor actor)
        {
            if (actor == null)
                return;
            // Hit sounds also need the hitting node in nearestNodes, and they use the
            // count-limited path with freeze enabled.
            if (!nearestNodes.Contains(node))
                return;
            if (actor.IsDead())
            {
                PlaySEWithCountLimited(deathSEName, true);
            }
            else
            {
                PlaySEWithCountLimited(hurtSEName, true);
            }
        }

        bool needCheckNearestNode = false;

        public const string deathSEName = "enemydeath";
        public const string hurtSEName = "enemyhurt";
    }
}
