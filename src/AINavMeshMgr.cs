/*
 * Marks the tile map's wall colliders as not walkable and its floor tile layers as walkable. It
 * builds one navigation surface per NavMesh settings entry after index 0, then registers each
 * actor either as a NavMeshAgent or as an obstacle. Init must have run before a navigating actor
 * is added, because AddActorNav reads NavDataDic by actor size and only Init fills it. Adding an
 * obstacle only raises a flag; the next OnUpdate rebuilds every surface once, however many
 * obstacles arrived in that frame. The Agents list is shared by the add, pause, containment and
 * freeze methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using NavMeshComponents.Extensions;
using SuperTiled2Unity;
using Swift;

namespace Dradavio{

    public class AINavMeshMgr : MonoBehaviour,IUpdate{
        /// <summary>
        /// Pairs a surface with the build settings it came from, so AddAgent can give a new agent
        /// the same agentTypeID.
        /// </summary>
        class NavMeshSurfaceData{
            public NavMeshSurface Surface;
            public NavMeshBuildSettings Setting;
            public NavMeshSurfaceData(NavMeshSurface s,NavMeshBuildSettings st){
                Surface=s;
                Setting=st;
            }
        }
        /// <summary>
        /// Keyed by casting the settings index to ActorSize, so settings index 1 becomes ActorSize
        /// value 1.
        /// </summary>
        Dictionary<ActorSize,NavMeshSurfaceData> NavDataDic=new Dictionary<ActorSize,NavMeshSurfaceData>();
        
        List<NavMeshAgent> Agents=new List<NavMeshAgent>();
        /// <summary>
        /// Raised when an obstacle modifier is added; OnUpdate clears it after rebuilding.
        /// </summary>
        private bool needBuild;
        public List<NavMeshAgent> GetAgents=>Agents;
        private void Awake() {
            
            // 将地板设置为可行走
            List<GameObject> floorMarks=new List<GameObject>();
            // If this child path is absent, Find returns null and the collider loop below throws.
            var grids=transform.Find("Rotation/Grid");
            
            // 墙壁设置为不可行走
            foreach(var wall in grids.GetComponentsInChildren<BoxCollider2D>()){
                // Every BoxCollider2D anywhere under the grid, nested ones included, gets a
                // not-walkable override.
                var modifier=wall.gameObject.AddComponent<NavMeshModifier>();
                modifier.overrideArea=true;
                modifier.area=NavMesh.GetAreaFromName("Not Walkable");
                
            }
            
            for(int i=0;i<grids.childCount;i++){
                var floor=grids.GetChild(i);
                // Case-insensitive substring test on direct children only, so "Floor_1" and
                // "BigFLOOR" both match.
                if(floor.name.ToLower().Contains("floor")){
                    foreach(var mark in floor.GetComponentsInChildren<SuperTileLayer>()){
                        floorMarks.Add(mark.gameObject);
                    }
                }
            }
            // 指定区域内可以行走
            foreach(var mark in floorMarks){
                var collider= mark.AddComponent<BoxCollider2D>();
                // As a trigger, the added box does not physically block movement.
                collider.isTrigger=true;
                var modifier=mark.AddComponent<NavMeshModifier>();
                modifier.overrideArea=true;
                modifier.area|=NavMesh.GetAreaFromName("Walkable");
            }
            
            // OnDestroy undoes both this registration and the freeze subscription.
            GameDriver.I.RegUpdate(this,true);
            SingletonObj<EventHub>.I.OnGameFreeze+=SetFreeze;
        }
        public void OnUpdate(float deltaTime){
            if(needBuild){
                // Pushes pending transform changes into the 2D physics world so the rebuild reads
                // colliders at their current positions.
                Physics2D.SyncTransforms();
                // All surfaces are rebuilt, because one obstacle changes the mesh for every agent
                // type.
                NavDataDic.Values.Travel(d=>{
                    d.Surface.BuildNavMesh();
                });
                needBuild=false;
            }
        }
        
        public void Init(){
            var settingCount=NavMesh.GetSettingsCount();
            // Starts at 1, so settings index 0 gets no surface and no size entry; with 3 settings,
            // sizes 1 and 2 get surfaces.
            for(int i=1;i<settingCount;i++){
                NavMeshBuildSettings setting = NavMesh.GetSettingsByIndex(i);
                var surface=AddNavMeshSurface(setting);
                NavDataDic[(ActorSize)i]=new NavMeshSurfaceData(surface,setting);
                
            }
        }
        public void AddActorNav(ActorObj ao){
            AddActorNav(ao.Actor,ao);
        }
        void  AddActorNav(Actor a,ActorObj ao){
            // Actors the current map scene does not know are ignored.
            if(MapSceneManager.CurMapScene.GetActorObj(a)==null) return;
            var cavatar =CsvManager.Instance.GetCsvActor(ao.TID);
            if(cavatar.navigation){
                
                // Throws if the actor's size has no entry, for example size 0 or a size beyond the
                // settings count.
                AddAgent(ao,NavDataDic[cavatar.size].Setting);
                return;
            }
            
            //障碍物
            if(ao.Actor!=Player.GetPlayer()&& ao.TryGetComponent(out Collider2D col)&&!col.isTrigger){
                if(ao.gameObject.layer==LayerMask.NameToLayer("MapItem")
                || ao.gameObject.layer==LayerMask.NameToLayer("Trap")
                || ao.gameObject.layer==LayerMask.NameToLayer("Summoned")
                || ao.gameObject.layer==LayerMask.NameToLayer("Ghost") ) {
                    return;
                }//nav系统会将本身阻碍物碰撞体包含在计算内 不需要再加modify
               //对于小马和自身 这会生成一个阻碍物，临时的开关距离检测会出bug
               //debug用的数据点不会出现copy 原因不明
                
                NavMeshModifier barrier = ao.gameObject.AddComponent<NavMeshModifier>();
                barrier.overrideArea=true;
                barrier.area=NavMesh.GetAreaFromName("Not Walkable");
                // The rebuild is deferred to OnUpdate rather than run here.
                needBuild=true;
            }
            
            
            
            
            
        }
        NavMeshSurface AddNavMeshSurface(NavMeshBuildSettings setting){
            
            var surfaceObj=new GameObject();
            // Parented under this manager with identity local rotation, so the surface shares the
            // manager's orientation.
            surfaceObj.transform.SetParent(transform);
            surfaceObj.transform.localRotation=new Quaternion();
            var surface=surfaceObj.AddComponent<NavMeshSurface>();
            
            surface.agentTypeID=setting.agentTypeID;
            // The build reads collider shapes, which is why the wall and floor colliders above
            // carry area overrides.
            surface.useGeometry = NavMeshCollectGeometry.PhysicsColliders;
            //只收集主网格下的数据
            surface.defaultArea=NavMesh.GetAreaFromName("Walkable");
            surface.hideEditorLogs=true;
            surfaceObj.AddComponent<NavMeshCollectSources2d>();
            // Built at once, so each surface has a mesh as soon as Init returns.
            surface.BuildNavMesh();
            surfaceObj.name=$"agent {setting.agentTypeID} surface {surface.GetHashCode()}";
            
            return surface;
        }
        
        /// <summary>
        /// Both branches place the agent with Warp, turn off rotation and up-axis updates for 2D,
        /// limit it to the Walkable area and append it to Agents.
        /// </summary>
        NavMeshAgent AddAgent(ActorObj ao, NavMeshBuildSettings setting){
            var agent=ao.GetComponent<NavMeshAgent>();
            // An existing agent keeps its own agentTypeID; only a newly added agent takes the
            // setting's.
            if(agent!=null){
                agent.Warp(ao.transform.position);
                agent.updateRotation=false;
                agent.updateUpAxis=false;
                agent.speed=ao.MoveSpeed;
                // Single-bit mask; for example, area index 0 gives mask 1.
                agent.areaMask=1 << NavMesh.GetAreaFromName("Walkable");
                // There is no duplicate check, so adding the same actor twice lists its agent
                // twice.
                Agents.Add(agent);
                agent.enabled=false;
                agent.enabled=true;
                
            }else{
                agent=ao.gameObject.AddComponent<NavMeshAgent>();
                agent.agentTypeID=setting.agentTypeID;
                agent.updateRotation=false;
                agent.updateUpAxis=false;
                agent.speed=ao.MoveSpeed;
                agent.areaMask=1 << NavMesh.GetAreaFromName("Walkable");
                Agents.Add(agent);
                
                agent.Warp(ao.transform.position);
                
                agent.enabled=false;
                agent.enabled=true;
            }
            if(ao.Actor!=null && ao.Actor.IsSummon){//召唤物不受到一般碰撞体影响
                // In Unity, priority runs from 0, the most important, to 99, the least, so summons
                // yield to every other agent.
                agent.avoidancePriority=99;
                agent.obstacleAvoidanceType=ObstacleAvoidanceType.NoObstacleAvoidance;
                
            }
            return agent;
            
        }
        /// <summary>
        /// Unlike PauseAINav, this also drops the agent from Agents, so freezing skips it and
        /// ContainActorNav returns false.
        /// </summary>
        public void PauseActorNav(ActorObj ao){//停止自身的动作
            if(ao.NavAgent==null) return;
            ao.NavAgent.enabled=false;
            Agents.Remove(ao.NavAgent);
        }
        public bool ContainActorNav(ActorObj ao){
            if(ao.NavAgent==null) return false;
            return Agents.Contains(ao.NavAgent);
        }
        /// <summary>
        /// Filled on freeze and emptied after unfreeze.
        /// </summary>
        Dictionary<NavMeshAgent,Vector3> freezedVelocity=new Dictionary<NavMeshAgent,Vector3>();
        public void SetFreeze(bool freeze){
            foreach(var b in Agents){
                // Destroyed agents compare equal to null under Unity's object equality and are
                // skipped.
                if(b==null)continue;
                if(freeze){
                    freezedVelocity[b]=b.velocity;
                    
                    b.enabled=false;
                    
                }else{
                    b.enabled=true;
                    // Agents added during the freeze have no saved velocity and keep whatever
                    // state they have.
                    if(freezedVelocity.TryGetValue(b,out var v ) ){
                        b.velocity=v;
                    }
                    
                }
                
            }
            // Only unfreeze clears the map; two freezes in a row overwrite the saved entries.
            if(!freeze)freezedVelocity.Clear();
        }
        void OnDestroy(){
            GameDriver.I.RegUpdate(this,false);
            SingletonObj<EventHub>.I.OnGameFreeze-=SetFreeze;
            
            
            
        }
        /// <summary>
        /// The agent stays in Agents, so the next unfreeze re-enables it.
        /// </summary>
        public void PauseAINav(ActorObj ao){//停止自身的动作
            if(ao.NavAgent==null) return;
            ao.NavAgent.enabled=false;
        }
        /// <summary>
        /// This only re-enables the agent; it does not put one removed by PauseActorNav back into
        /// Agents.
        /// </summary>
        public void ResumeActorNav(ActorObj ao){
            if(ao.NavAgent==null) return;
            ao.NavAgent.enabled=true;
        }
    }
}
