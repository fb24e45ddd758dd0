/*
 * Read-only view of a drawn skill node map: its draw mode, pools for icons, slots and lines, the
 * matching lists, and the brain node unit. Every member is get-only, so callers cannot replace the
 * lists or pools.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio
{
    //绘制的技能器官地图
    public interface IDrawSkillNodeMap
    {
        public DrawMapMode DrawMapMode { get; }
        public SkillNodeIcon.Pool MapIconPool { get; }
        public SkillNodeSlotUnit.Pool MapSlotPool { get; }
        public SkillNodeLineUnit.Pool MapLinePool { get; }
        public List<SkillNodeIcon> SkillNodeIcons { get; }
        public List<SkillNodeSlotUnit> SkillNodeSlotUnits { get; }
        public List<SkillNodeLineUnit> SkillNodeLineUnits { get; }
        public BrainNodeUnit BrainNodeUnit { get; }
    }
}
