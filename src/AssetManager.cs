/*
 * Turns short asset names into fixed project asset paths and loads them through one lazily
 * created, scene-persistent AssetManager component, which inherits LoadSync, LoadAsync and the
 * release calls from AssetManagerBase. Most public loaders first build a path with a matching
 * Get...Path helper. They then either return what the base loader yields or, for prefabs, go
 * through LoadPrefab or LoadPrefabAsync, which can also instantiate and parent the result. Sprite,
 * material and sound loaders pass a caller-supplied refObj along with the path, while the prefab
 * helpers pass null. A few loaders chain a second load, either as a fallback lookup (bullet icons,
 * skill-node sounds) or to apply a material to a beam prefab. Release and UnloadManually hand
 * cleanup back to the base class.
 */
using System;
using System.Linq;
using Dradavio;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceLocations;
using Object = UnityEngine.Object;

/// <summary>
/// 全局资源加载管理（prefab，sprite，mapdata，audio，anim等）
/// </summary>
public class AssetManager : AssetManagerBase
{
    /// <summary>
    /// Backing field for the shared manager, kept static so every static loader in this class
    /// reaches the same component.
    /// </summary>
    private static AssetManager instance;

    /// <summary>
    /// Lazily creates the manager. On first read, or after the component has been destroyed
    /// (Unity's overloaded == reports destroyed objects as null), it makes a GameObject named
    /// _AssetManager, adds this component and marks the object DontDestroyOnLoad so it persists
    /// across scene loads.
    /// </summary>
    private static AssetManager Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("_AssetManager");
                instance = go.AddComponent<AssetManager>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    #region Assets Path

    /// <summary>
    /// Path builders take a bare name and add a folder prefix and an extension. For example,
    /// GetActorPath("hero") gives "Assets/Prefabs/Actors/hero.prefab".
    /// </summary>
    public static string GetActorPath(string assetName)
    {
        return "Assets/Prefabs/Actors/" + assetName + ".prefab";
    }

    public static string GetActorPathUishow(string assetName)
    {
        return "Assets/Prefabs/Actors/ActorUIShow/" + assetName + ".prefab";
    }

    public static string GetMapPath(string assetName)
    {
        return "Assets/TiledMaps/Maps/" + assetName + ".tmx";
    }

    public static string GetProjectilePath(string assetName)
    {
        return "Assets/Prefabs/Projectiles/" + assetName + ".prefab";
    }

    /// <summary>
    /// The hit, death and destroy variants share the projectile folder and differ only in the
    /// suffix before .prefab. For example, "fireball" gives fireball_hit.prefab,
    /// fireball_death.prefab and fireball_destroy.prefab.
    /// </summary>
    public static string GetProjectileHitPath(string assetName)
    {
        return "Assets/Prefabs/Projectiles/" + assetName + "_hit.prefab";
    }

    public static string GetProjectileDeathPath(string assetName)
    {
        return "Assets/Prefabs/Projectiles/" + assetName + "_death.prefab";
    }

    public static string GetProjectileDestroyPath(string assetName)
    {
        return "Assets/Prefabs/Projectiles/" + assetName + "_destroy.prefab";
    }

    public static string GetAreaEffectPath(string assetName)
    {
        return "Assets/Prefabs/AreaEffects/" + assetName + ".prefab";
    }

    /// <summary>
    /// Builds exactly the same path as GetAreaEffectPath, so an area effect and an area effect unit
    /// with the same name resolve to one prefab.
    /// </summary>
    public static string GetAreaEffectUnitPath(string assetName)
    {
        return "Assets/Prefabs/AreaEffects/" + assetName + ".prefab";
    }

    public static string GetSpritePath(string assetName)
    {
        return "Assets/Sprites/" + assetName + ".png";
    }

    /// <summary>
    /// The bracketed suffix addresses a sprite inside an atlas asset. For example, ("skill_icon",
    /// "fire") gives "Assets/SpriteAtlases/skill_icon.spriteatlas[fire]".
    /// </summary>
    public static string GetSpriteInAtlasPath(string atlasName, string assetName)
    {
        return "Assets/SpriteAtlases/" + atlasName + ".spriteatlas[" + assetName + "]";
    }

    private static string GetEnemyFormationPath(string assetName)
    {
        return "Assets/Configs/EnemyFormations/" + assetName + ".asset";
    }

    /// <summary>
    /// Uses the same folder and extension as GetAnimationControllerPath, so both return the same
    /// path for a given name.
    /// </summary>
    public static string GetProjectileAnimatorPath(string assetName)
    {
        return "Assets/AnimationControllers/" + assetName + ".overrideController";
    }

    public static string GetMapDataPath(string mapid)
    {
        return "Assets/Configs/MapDatas/" + mapid + ".bytes";
    }

    public static string GetAnimationControllerPath(string assetName)
    {
        return "Assets/AnimationControllers/" + assetName + ".overrideController";
    }

    public static string GetMapLightPath(string mapName)
    {
        return "Assets/Prefabs/MapLight/" + mapName + ".prefab";
    }

    public static string GetUIPrefabsPath(string uiName)
    {
        return "Assets/Prefabs/UI/" + uiName + ".prefab";
    }
    /// <summary>
    /// The name is used twice, once as the folder and once as the file name. For example, "spark"
    /// gives "Assets/Prefabs/ActorEffect/spark/spark.prefab".
    /// </summary>
    public static string GetActorEffectPath(string name)
    {
        return "Assets/Prefabs/ActorEffect/" + name + "/" + name + ".prefab";
    }

    /// <summary>
    /// This parameterless overload returns one shared prefab. The string overload below instead
    /// points at a .controller file inside the named effect's own folder.
    /// </summary>
    public static string GetActorEffectCtrlPath()
    {
        return "Assets/Prefabs/ActorEffect/EffectPart.prefab";
    }

    public static string GetActorEffectCtrlPath(string name)
    {
        return "Assets/Prefabs/ActorEffect/" + name + "/" + name + ".controller";
    }

    public static string GetRayEffectPath(string name)
    {
        return "Assets/Prefabs/RayEffect/" + name + "/" + name + ".prefab";
    }
    public static string GetMeleeEffectPrefabsPath(string name)
    {
        return "Assets/Prefabs/MeleeEffects/" + name + ".prefab";
    }

    /// <summary>
    /// Both melee paths use the name only as a folder under the swing animations. The file names
    /// flashing.png and weapon.png are fixed.
    /// </summary>
    public static string GetMeleeFanHitRangePath(string name)
    {
        return "Assets/Animations/melee/swing/" + name + "/flashing.png";
    }
    public static string GetMeleeWeaponPath(string name)
    {
        return "Assets/Animations/melee/swing/" + name + "/weapon.png";
    }
    public static string GetBeamMaterialPath(string name)
    {
        return "Assets/Render/" + name + ".mat";
    }

    /// <summary>
    /// The name argument is ignored, so every beam shares BeamObj.prefab. LoadBeam and
    /// LoadBeamAsync tell beams apart only by the material they load from the name.
    /// </summary>
    public static string GetBeamPath(string name)
    {
        return "Assets/Prefabs/Beam/BeamObj.prefab";
    }
    public static string GetFreezeMaterialPath()
    {
        return "Assets/Render/Materials/Freeze_Lit.mat";
    }

    public static string GetDeathRingObjPath()
    {
        return "Assets/Prefabs/DeathRing/DeathRing.prefab";
    }
    public static string GetLevelTransAniObjPath()
    {
        return "Assets/Prefabs/UI/LevelTransParticleAni.prefab";
    }
    public static string GetSkillIconPath(string assetName)
    {
        return "Assets/Textures/Icons/Skill/" + assetName + ".png";
    }

    public static string GetSkillNodeFramePath(string assetName)
    {
        return "Assets/Textures/UI/OrgansIconPrefab/" + assetName + ".png";
    }

    public static string GetPotionIconPath(string assetName)
    {
        return "Assets/Textures/Icons/Potion/" + assetName + ".png";
    }

    public static string GetBuffIconPath(string assetName)
    {
        return "Assets/Textures/Icons/Buff/" + assetName + ".png";
    }

    public static string GetMapIconPath(string assetName)
    {
        return "Assets/Textures/Icons/Map/" + assetName + ".png";
    }

    public static string GetActorShadowPath(string assetName)
    {
        return "Assets/Sprites/shadow/" + assetName + ".png";
    }
    public static string GetCharacterPngPath(string assetName)
    {
        return "Assets/Animations/hero/body/" + assetName + "/" + assetName + ".png";
    }

    #region Sound Path

    public static string GetMusicPath(string assetName)
    {
        return "Assets/Sound/Music/" + assetName + ".mp3";
    }

    public static string GetSoundEffectPath(string assetName)
    {
        return "Assets/Sound/SE/" + assetName + ".mp3";
    }

    /// <summary>
    /// Joins the two names with an underscore. For example, ("node", "fire") gives
    /// "Assets/Sound/SE/node_fire.mp3". LoadSkillNodeSoundEffectSync passes "default" as buffName
    /// for its fallback.
    /// </summary>
    public static string GetSoundNodeSoundEffectPath(string nodesoundName, string buffName)
    {
        return "Assets/Sound/SE/" + nodesoundName + "_" + buffName + ".mp3";
    }


    #endregion

    public static string GetPoolItemPath(string assetName)
    {
        return "Assets/Prefabs/PoolItem/" + assetName + ".prefab";
    }

    /// <summary>
    /// Bullet animation paths nest assetName in a folder under anifolder and repeat it as the file
    /// name, and the variants add _death, _hit or _destroy. For example, ("arrows", "bolt") gives
    /// ".../projectiles/arrows/bolt/bolt.overrideController".
    /// </summary>
    public static string GetBulletAniPath(string anifolder, string assetName)
    {
        return "Assets/Animations/projectiles/" + anifolder + "/" + assetName + "/" + assetName +
               ".overrideController";
    }

    public static string GetBulletDeathAniPath(string anifolder, string assetName)
    {
        return "Assets/Animations/projectiles/" + anifolder + "/" + assetName + "/" + assetName +
               "_death.overrideController";
    }

    public static string GetBulletHitAniPath(string anifolder, string assetName)
    {
        return "Assets/Animations/projectiles/" + anifolder + "/" + assetName + "/" + assetName +
               "_hit.overrideController";
    }

    public static string GetBulletDestroyAniPath(string anifolder, string assetName)
    {
        return "Assets/Animations/projectiles/" + anifolder + "/" + assetName + "/" + assetName +
               "_destroy.overrideController";
    }

    #region character selection

    public static string GetCharacterControllerPath(string assetName)
    {
        return "Assets/Animations/UI/SelCharacterAni/" + assetName + "/" + assetName + ".overrideController";
    }

    #endregion

    /// <summary>
    /// The index is appended directly to the name with no separator. For example, ("laser", 3)
    /// gives "Assets/Textures/Beam/laser/laser3.png".
    /// </summary>
    public static string GetBeamSpritePath(string assetName, int index)
    {
        return string.Format("Assets/Textures/Beam/{0}/{1}{2}.png", assetName, assetName, index);
    }

    #region Bladder counter
    public static string GetBladderCounterIconPrefabsPath()
    {
        return "Assets/Prefabs/UI/BladderCounterIcon.prefab";
    }
    #endregion
    #region ScreenEdgeTips

    public static string GetScreenEdgeTipsPath()
    {
        return "Assets/Prefabs/UI/ScreenEdgeTips.prefab";
    }

    #endregion
    #endregion

    #region Loader funcs

    #region sprites
    /// <summary>
    /// Synchronous sprite loaders return whatever LoadSync yields for the built path and pass
    /// refObj through unchanged. Their async counterparts call LoadAsync with true as the last
    /// argument and deliver the result through cb.
    /// </summary>
    public static Sprite LoadSprite(string assetName, GameObject refObj)
    {
        var resPath = GetSpritePath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static void LoadSpriteAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        var resPath = GetSpritePath(assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    public static Sprite LoadSpriteInAtlas(string atlasName, string assetName, GameObject refObj)
    {
        var resPath = GetSpriteInAtlasPath(atlasName, assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static void LoadSpriteInAtlasAsync(string atlasName, string assetName, GameObject refObj, Action<Sprite> cb)
    {
        var resPath = GetSpriteInAtlasPath(atlasName, assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    /// <summary>
    /// Loads skill icons synchronously from the skill_icon atlas. The async string overload below
    /// reads a standalone png under Icons/Skill instead, so the two are separate assets for the
    /// same name.
    /// </summary>
    public static Sprite LoadSkillIcon(string assetName, GameObject refObj)
    {
        return LoadSpriteInAtlas("skill_icon", assetName, refObj);
    }
    public static void LoadSkillIconAsync(MapActorSkill skill, GameObject refObj, Action<Sprite> cb)
    {

    }

    public static Sprite LoadSkillNodeIconFrame(string assetName, GameObject refObj)
    {
        var resPath = GetSkillNodeFramePath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static void LoadSkillIconAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        var resPath = GetSkillIconPath(assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    public static Sprite LoadPotionIcon(string assetName, GameObject refObj)
    {
        var resPath = GetPotionIconPath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static void LoadPotionIconAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        var resPath = GetPotionIconPath(assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    public static Sprite LoadBuffIcon(string assetName, GameObject refObj)
    {
        var resPath = GetBuffIconPath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static void LoadBuffIconAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        var resPath = GetBuffIconPath(assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    public static Sprite LoadMapIcon(string assetName, GameObject refObj)
    {
        var resPath = GetMapIconPath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static void LoadMapIconAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        var resPath = GetMapIconPath(assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    /// <summary>
    /// The organ, tutorial and achievement loaders differ only in the fixed atlas name they pass to
    /// LoadSpriteInAtlas or LoadSpriteInAtlasAsync.
    /// </summary>
    public static Sprite LoadOrganMark(string assetName, GameObject refObj)
    {
        return LoadSpriteInAtlas("ui_organmark", assetName, refObj);
    }

    public static void LoadOrganIconAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        LoadSpriteInAtlasAsync("ui_organmark", assetName, refObj, cb);
    }

    public static Sprite LoadTutorial(string assetName, GameObject refObj)
    {
        return LoadSpriteInAtlas("ui_tutorial", assetName, refObj);
    }

    public static void LoadTutorialAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        LoadSpriteInAtlasAsync("ui_tutorial", assetName, refObj, cb);
    }

    public static Sprite LoadAchievementIcon(string assetName, GameObject refObj)
    {
        return LoadSpriteInAtlas("ui_achievement", assetName, refObj);
    }

    public static void LoadAchievementIconAsync(string assetName, GameObject refObj, Action<Sprite> cb)
    {
        LoadSpriteInAtlasAsync("ui_achievement", assetName, refObj, cb);
    }

    public static Sprite LoadBeamSprite(string asssetName, int index, GameObject refObj)
    {
        string resPath = GetBeamSpritePath(asssetName, index);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }
    #region bit recover state
    /// <summary>
    /// Performs a two-step lookup in the bullet_icon atlas: first bulletName_buffName, then
    /// bulletName_default, but only if the first result is null. For example, ("arrow", "fire")
    /// tries arrow_fire and then arrow_default. A null from the second lookup is returned as is.
    /// </summary>
    public static Sprite LoadBulletIcon(string bulletName, string buffName, GameObject refObj)
    {
        var assetName = bulletName + "_" + buffName;
        var sprite = LoadSpriteInAtlas("bullet_icon", assetName, refObj);
        if (sprite == null)
        {
            assetName = bulletName + "_default";
            sprite = LoadSpriteInAtlas("bullet_icon", assetName, refObj);
        }

        return sprite;
    }

    /// <summary>
    /// Uses the same fallback as LoadBulletIcon, but chained asynchronously. The default lookup
    /// starts inside the first callback and receives cb directly. cb therefore gets either the
    /// buff-specific sprite or whatever the default lookup yields, and the first lookup's null is
    /// never passed to it.
    /// </summary>
    public static void LoadBulletIconAsync(string bulletName, string buffName, GameObject refObj, Action<Sprite> cb)
    {
        var assetName = bulletName + "_" + buffName;
        LoadSpriteInAtlasAsync("bullet_icon", assetName, refObj, (s) =>
        {
            if (s == null)
            {
                assetName = bulletName + "_default";
                LoadSpriteInAtlasAsync("bullet_icon", assetName, refObj, cb);
            }
            else
                cb?.Invoke(s);
        });
    }
    #endregion
    #endregion

    #region text assets

    /// <summary>
    /// Loads the .bytes TextAsset with a null refObj and parses its raw bytes with
    /// MapData.FromBytes. Only the parsed MapData is returned, not the TextAsset.
    /// </summary>
    public static MapData LoadMapData(string mapDataAssetName)
    {
        var assetPath = GetMapDataPath(mapDataAssetName);
        var binText = LoadTextAssetSync(assetPath, null);
        return MapData.FromBytes(binText.bytes);
    }

    public static TextAsset LoadTextAssetSync(string assetPath, GameObject refObj)
    {
        return Instance.LoadSync<TextAsset>(assetPath, refObj);
    }
    #endregion

    #region scriptable objects

    /// <summary>
    /// Both enemy formation loaders pass a null refObj. The path helper is private, so outside code
    /// reaches formation paths only through these two methods.
    /// </summary>
    public static EnemyFormationData LoadEnemyFormationSync(string assetName)
    {
        var resPath = GetEnemyFormationPath(assetName);
        return Instance.LoadSync<EnemyFormationData>(resPath, null);
    }

    public static void LoadEnemyFormationAsync(string assetName, Action<EnemyFormationData> cb)
    {
        var resPath = GetEnemyFormationPath(assetName);
        Instance.LoadAsync(resPath, null, cb, true);
    }

    /// <summary>
    /// Uses a fixed literal path instead of a helper and takes no refObj.
    /// </summary>
    public static GameConfig LoadGameConfig()
    {
        return Instance.LoadSync<GameConfig>("Assets/Configs/gameconfig.asset", null);
    }
    #endregion

    #region material
    public static Material LoadBeamMaterial(string assetName, GameObject refObj)
    {
        string resPath = GetBeamMaterialPath(assetName);
        return Instance.LoadSync<Material>(resPath, refObj);
    }
    /// <summary>
    /// Async form of LoadBeamMaterial. LoadBeamAsync uses it so it can apply the material once the
    /// load finishes.
    /// </summary>
    public static void LoadBeamMaterialAsync(string assetName, GameObject refObj, Action<Material> cb)
    {
        string resPath = GetBeamMaterialPath(assetName);
        Instance.LoadAsync(resPath, refObj, cb, true);
    }

    /// <summary>
    /// The freeze material path is fixed, so this takes no name and returns the same asset on every
    /// call.
    /// </summary>
    public static Material LoadFreezeMaterial(GameObject refObj)
    {
        string resPath = GetFreezeMaterialPath();
        return Instance.LoadSync<Material>(resPath, refObj);
    }
    #endregion

    #region clips

    /// <summary>
    /// Reuses LoadOverrideController with a null refObj, then returns the first entry in
    /// animationClips whose name equals clip exactly. It returns null when the controller load
    /// yields null or when no clip name matches.
    /// </summary>
    public static AnimationClip LoadActorAniClipSync(string actor, string clip)
    {
        var controller = LoadOverrideController(actor, null);
        if (controller == null) return null;

        return controller.animationClips.FirstOrDefault(c => c.name == clip);
    }

    #endregion

    #region sounds

    public static AudioClip LoadMusicSync(string assetName, GameObject refObj)
    {
        var resPath = GetMusicPath(assetName);
        return instance.LoadSync<AudioClip>(resPath, refObj);
    }

    public static AudioClip LoadSoundEffectSync(string assetName, GameObject refObj)
    {
        var resPath = GetSoundEffectPath(assetName);
        return instance.LoadSync<AudioClip>(resPath, refObj);
    }

    /// <summary>
    /// Tries nodesoundName_buffName and, only if that load is null, nodesoundName_default. For
    /// example, ("node", "fire") tries node_fire.mp3 and then node_default.mp3. The second result
    /// is returned even if it is null.
    /// </summary>
    public static AudioClip LoadSkillNodeSoundEffectSync(string nodesoundName, string buffName, GameObject refObj)
    {
        var resPath = GetSoundNodeSoundEffectPath(nodesoundName, buffName);
        var clip = instance.LoadSync<AudioClip>(resPath, refObj);
        if (clip == null)
        {
            resPath = GetSoundNodeSoundEffectPath(nodesoundName, "default");
            clip = instance.LoadSync<AudioClip>(resPath, refObj);
        }

        return clip;
    }

    #endregion

    #region anim

    public static AnimatorOverrideController LoadBulletAni(string aniFolder, string assetName, GameObject refObj)
    {
        var resPath = GetBulletAniPath(aniFolder, assetName);
        return instance.LoadSync<AnimatorOverrideController>(resPath, refObj);
    }

    /// <summary>
    /// The death, hit and destroy variants default refObj to null, while LoadBulletAni above
    /// requires the caller to pass one.
    /// </summary>
    public static AnimatorOverrideController LoadBulletDeathAni(string aniFolder, string assetName, GameObject refObj = null)
    {
        var resPath = GetBulletDeathAniPath(aniFolder, assetName);
        return instance.LoadSync<AnimatorOverrideController>(resPath, refObj);
    }

    public static AnimatorOverrideController LoadBulletHitAni(string aniFolder, string assetName, GameObject refObj = null)
    {
        var resPath = GetBulletHitAniPath(aniFolder, assetName);
        return instance.LoadSync<AnimatorOverrideController>(resPath, refObj);
    }

    public static AnimatorOverrideController LoadBulletDestroyAni(string aniFolder, string assetName, GameObject refObj = null)
    {
        var resPath = GetBulletDestroyAniPath(aniFolder, assetName);
        return instance.LoadSync<AnimatorOverrideController>(resPath, refObj);
    }

    #region character selection

    public static AnimatorOverrideController LoadCharacterController(string assetName, GameObject refObj)
    {
        var resPath = GetCharacterControllerPath(assetName);
        return instance.LoadSync<AnimatorOverrideController>(resPath, refObj);
    }

    /// <summary>
    /// Async form of LoadCharacterController, with the result delivered through cb.
    /// </summary>
    public static void LoadCharacterControllerAsync(string assetName, GameObject refObj, Action<AnimatorOverrideController> cb)
    {
        var resPath = GetCharacterControllerPath(assetName);
        instance.LoadAsync<AnimatorOverrideController>(resPath, refObj, cb, true);
    }

    #endregion
    #endregion

    #region gameplay related prefabs

    /// <summary>
    /// Gameplay prefab loaders only choose a path. Instantiation and parenting are left to
    /// LoadPrefab or LoadPrefabAsync, so a null parent simply leaves a new instance at the scene
    /// root.
    /// </summary>
    public static GameObject LoadActor(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetActorPath(assetName), instantiate, parent);
    }
    public static void LoadActorAsync(string assetName, Action<GameObject> cb, bool instantiate = false, Transform parent = null)
    {
        LoadPrefabAsync(GetActorPath(assetName), cb, instantiate, parent);
    }
    public static GameObject LoadActorUIShow(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetActorPathUishow(assetName), instantiate, parent);
    }

    public static GameObject LoadMap(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetMapPath(assetName), instantiate, parent);
    }

    public static void LoadMapAsync(string assetName, Action<GameObject> cb, bool instantiate = false, Transform parent = null)
    {
        LoadPrefabAsync(GetMapPath(assetName), cb, instantiate, parent);
    }
    public static GameObject LoadAreaEffect(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetAreaEffectPath(assetName), instantiate, parent);
    }

    public static void LoadAreaEffectAsync(string assetName, Action<GameObject> cb, bool instantiate = false, Transform parent = null)
    {
        LoadPrefabAsync(GetAreaEffectPath(assetName), cb, instantiate, parent);
    }

    public static GameObject LoadAreaEffectUnit(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetAreaEffectUnitPath(assetName), instantiate, parent);
    }

    public static void LoadAreaEffectUnitAsync(string assetName, Action<GameObject> cb, bool instantiate = false, Transform parent = null)
    {
        LoadPrefabAsync(GetAreaEffectUnitPath(assetName), cb, instantiate, parent);
    }

    /// <summary>
    /// Loads from the AnimationControllers folder. LoadActorAniClipSync depends on this method to
    /// find actor clips by controller name.
    /// </summary>
    public static AnimatorOverrideController LoadOverrideController(string assetName, GameObject refObj)
    {
        var resPath = GetAnimationControllerPath(assetName);
        return Instance.LoadSync<AnimatorOverrideController>(resPath, refObj);
    }

    public static GameObject LoadMapLight(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetMapLightPath(assetName), instantiate, parent);
    }

    #endregion

    #region ups

    /// <summary>
    /// Loads the UI prefab, instantiating it if asked, then returns the T on its root object.
    /// GetComponent does not search children, so T must sit on the root.
    /// </summary>
    public static T LoadUIPrefabs<T>(string assetName, bool instantiate = false, Transform parent = null) where T : UIContent
    {
        var go = LoadUIPrefabs(assetName, instantiate, parent);
        return go.GetComponent<T>();
    }

    public static GameObject LoadUIPrefabs(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetUIPrefabsPath(assetName), instantiate, parent);
    }

    #endregion

    #region effects

    public static GameObject LoadActorEffect(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetActorEffectPath(assetName), instantiate, parent);
    }
    public static GameObject LoadActorEffectCtrl(bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetActorEffectCtrlPath(), instantiate, parent);
    }


    /// <summary>
    /// Loads the .controller file from the effect's own folder as a RuntimeAnimatorController, with
    /// a null refObj.
    /// </summary>
    public static UnityEngine.RuntimeAnimatorController LoadActorEffectAniClipSync(string id)
    {
        var resPath = GetActorEffectCtrlPath(id);
        return instance.LoadSync<UnityEngine.RuntimeAnimatorController>(resPath, null);
    }

    public static GameObject LoadRayEffect(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetRayEffectPath(assetName), instantiate, parent);
    }

    /// <summary>
    /// Loads the shared beam prefab, then loads the name-specific material with the beam object as
    /// refObj and assigns it to sharedMaterial on the root LineRenderer. When instantiate is false,
    /// go is the loaded prefab asset itself, so the material is set on that asset rather than on a
    /// copy.
    /// </summary>
    public static GameObject LoadBeam(string assetName, bool instantiate = false, Transform parent = null)
    {
        var go = LoadPrefab(GetBeamPath(assetName), instantiate, parent);
        go.transform.GetComponent<LineRenderer>().sharedMaterial = LoadBeamMaterial(assetName, go);
        return go;
    }

    /// <summary>
    /// The steps run in order: the prefab load, then the material load from inside its callback,
    /// then cb. The caller is notified only after both loads have finished.
    /// </summary>
    public static void LoadBeamAsync(string assetName, Action<GameObject> cb, bool instantiate = false, Transform parent = null)
    {
        LoadPrefabAsync(GetBeamPath(assetName), go =>
        {
            // The loaded material m is set on the LineRenderer before the callback runs.
            LoadBeamMaterialAsync(assetName, go, m =>
            {
                go.transform.GetComponent<LineRenderer>().sharedMaterial = m;
                cb?.Invoke(go);
            });
        }, instantiate, parent);
    }
    #region FanRange

    public static GameObject LoadMeleeEffect(string assetName, bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetMeleeEffectPrefabsPath(assetName), instantiate, parent);
    }
    /// <summary>
    /// Melee range and weapon sprites are loaded synchronously from the per-name swing folders
    /// built above, with refObj passed through.
    /// </summary>
    public static Sprite LoadMeleeFanHitRange(string assetName, GameObject refObj)
    {
        string resPath = GetMeleeFanHitRangePath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static Sprite LoadMeleeWeapon(string assetName, GameObject refObj)
    {
        string resPath = GetMeleeWeaponPath(assetName);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }
    #endregion

    #region HPFLyEffect
    /// <summary>
    /// Uses a fixed literal path, so every call loads or copies the same HP prefab.
    /// </summary>
    public static GameObject LoadHPFlyEffectPrefabs(bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab("Assets/Prefabs/ActorEffect/HPFlyEffect/HPObj.prefab", instantiate, parent);
    }
    #endregion
    #endregion

    #region sprites

    /// <summary>
    /// Shadow and character sprites are loaded synchronously by id or resource name, with refObj
    /// passed through to the base loader.
    /// </summary>
    public static Sprite LoadActorShadow(string id, GameObject refObj)
    {
        string resPath = GetActorShadowPath(id);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    public static Sprite LoadCharacterSprite(string res, GameObject refObj)
    {
        string resPath = GetCharacterPngPath(res);
        return Instance.LoadSync<Sprite>(resPath, refObj);
    }

    #endregion
    #region Death ring
    /// <summary>
    /// Returns the DeathRingObj on the root of the loaded prefab, or on its new instance when
    /// instantiate is true.
    /// </summary>
    public static DeathRingObj LoadDeathRingObjSync(bool instantiate = false, Transform parent = null)
    {
        var obj = LoadPrefab(GetDeathRingObjPath(), instantiate, parent);
        return obj.GetComponent<DeathRingObj>();
    }
    #endregion

    #region Bladder counter
    /// <summary>
    /// Despite the Get prefix, this and GetScreenTipsPrefabs load the prefab and optionally
    /// instantiate it, just like the Load methods.
    /// </summary>
    public static GameObject GetBladderCounterIconPrefabs(bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetBladderCounterIconPrefabsPath(), instantiate, parent);
    }
    #endregion

    #region ScreenEdgeTips
    public static GameObject GetScreenTipsPrefabs(bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetScreenEdgeTipsPath(), instantiate, parent);
    }
    #endregion

    #region Pool
    /// <summary>
    /// Loads a pool item prefab and returns its T from the root object. The constraint requires T
    /// to be both a Component and an IPoolItem.
    /// </summary>
    public static T LoadPoolItem<T>(string assetName, bool instantiate = false, Transform parent = null) where T : Component, IPoolItem
    {
        return LoadPrefab(GetPoolItemPath(assetName), instantiate, parent).GetComponent<T>();
    }

    /// <summary>
    /// Async form of LoadPoolItem. The component lookup runs on whatever LoadPrefabAsync hands
    /// back, so cb receives the component, not the GameObject.
    /// </summary>
    public static void LoadPoolItemAsync<T>(string assetName, Action<T> cb, bool instantiate = false, Transform parent = null) where T : Component, IPoolItem
    {
        LoadPrefabAsync(GetPoolItemPath(assetName), (go) =>
        {
            cb?.Invoke(go.GetComponent<T>());
        }, instantiate, parent);
    }
    #endregion

    #region Level Ani
    /// <summary>
    /// Returns the LevelTransAni on the root of the fixed transition prefab or its new instance.
    /// </summary>
    public static LevelTransAni LoadLevelAniSync(bool instantiate = false, Transform parent = null)
    {
        return LoadPrefab(GetLevelTransAniObjPath(), instantiate, parent).GetComponent<LevelTransAni>();
    }
    #endregion
    #endregion

    #region Loader Helper

    /// <summary>
    /// 加载一个prefab
    /// </summary>
    /// <param name="assetPath">resource path</param>
    /// <param name="instantiate">if instantiate it immediately after loading, or simply cache the raw prefab</param>
    /// <param name="parent">if the asset instantiated, move it under the specific transform?</param>
    public static GameObject LoadPrefab(string assetPath, bool instantiate = false, Transform parent = null)
    {
        // Prefab loads always pass a null refObj to the base loader, whatever the caller wants.
        var asset = Instance.LoadSync<GameObject>(assetPath, null);
        // Instantiation happens only when the asset is non-null and instantiate is true. Otherwise
        // the loaded asset itself is returned: the prefab rather than a copy, or null if the load
        // yields null.
        if (asset != null && instantiate)
        {
            var newGo = Object.Instantiate(asset);
            if (parent != null)
            {
                // Passing false for worldPositionStays keeps the prefab's local position, rotation
                // and scale relative to the new parent instead of preserving its world placement.
                newGo.transform.SetParent(parent, false);
            }
            return newGo;
        }
        else
        {
            return asset;
        }
    }

    /// <summary>
    /// 异步加载一个prefab
    /// </summary>
    /// <param name="assetPath">resource path</param>
    /// <param name="instantiate">if it need to instantiate to a gameobject</param>
    /// <param name="parent">only work when instantiate is true</param>
    /// <param name="cb"></param>
    public static void LoadPrefabAsync(string assetPath, Action<GameObject> cb, bool instantiate = false, Transform parent = null)
    {
        Instance.LoadAsync<GameObject>(assetPath, null, (asset) =>
        {
            // With no callback the loaded result is dropped, so instantiate set to true with a
            // null cb creates no instance.
            if (cb == null) return;

            // Follows the same rule as LoadPrefab: a copy is made only for a non-null asset when
            // instantiate is true, and otherwise cb gets the raw asset or null.
            if (asset != null && instantiate)
            {
                var newGo = Object.Instantiate(asset);
                if (parent != null)
                {
                    newGo.transform.SetParent(parent, false);
                }
                cb(newGo);
            }
            else
            {
                cb(asset);
            }
        }, true);
    }

    /// <summary>
    /// Starts an async load keyed by the location's InternalId, with no refObj and no callback. It
    /// passes false as the last flag, where the other async loaders pass true.
    /// </summary>
    public static void Preload(IResourceLocation location)
    {
        Instance.LoadAsync<Object>(location.InternalId, null, null, false);
    }
    public static void Release(string assetPath)
    {
        // Returns early without touching the base loader when the inherited _onDestroy flag is
        // set.
        if (_onDestroy)
            return;
        Instance.ReleaseAsset(assetPath);
    }
    /// <summary>
    /// Forwards to the base class's UnloadManually_Internal through the static field rather than
    /// the lazy property.
    /// </summary>
    public static void UnloadManually()
    {
        instance.UnloadManually_Internal();
    }

    #endregion
}
