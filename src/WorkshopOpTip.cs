/*
 * Marks a single operation hint in the workshop with the operation bit or bits it represents, so a
 * panel can show or hide it against a bitmask of the currently available operations.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dradavio{
	public class WorkshopOpTip : UIContent{
		/// <summary>
		/// Each value is a distinct single bit, so a set of operations combines with | and is
		/// tested with &amp;. The highest bit is 1 &lt;&lt; 20, which fits in the int backing.
		/// </summary>
		public enum OpDefine{
			[InspectorName("手柄切换大脑")] GP_SwitchBrain = 1 << 0,
			[InspectorName("手柄A确认")] GP_Confirm = 1<< 1,
			[InspectorName("手柄A放入背包")] GP_IntoInventory = 1 << 2,
			[InspectorName("手柄A拆分")] GP_Splite = 1 << 3,
			[InspectorName("手柄Y替换")] GP_Replace = 1 << 4,
			[InspectorName("手柄Y安装")] GP_Connect = 1 << 5,
			[InspectorName("手柄X回收")] GP_Recycle = 1 << 6,
			[InspectorName("手柄长按提示")] GP_LongpressTip = 1 << 7,
			[InspectorName("手柄Menu查看(组件)")] GP_ShowComponentDetail = 1 << 8,
			[InspectorName("手柄View打开详情")] GP_ShowDetail = 1 << 9,
			[InspectorName("手柄View关闭详情")] GP_HideDetail = 1 << 10,
			[InspectorName("手柄R缩放")] GP_Scale = 1 << 11,
			[InspectorName("手柄B返回")] GP_Return = 1 << 12,
			[InspectorName("手柄RB,LB零件 组件 面板")] GP_AreaSwitch = 1 << 13,
			[InspectorName("键鼠整组操作")] KB_GroupOp = 1 << 14,
			[InspectorName("键鼠回收")] KB_Recycle = 1 << 15,
			[InspectorName("键鼠打开详情")] KB_ShowDetail = 1 << 16,
			[InspectorName("键鼠关闭详情")] KB_HideDetail = 1 << 17,
			[InspectorName("键鼠返回")] KB_Return = 1 << 18,

			[InspectorName("手柄替换模式中")] GP_ReplaceTip = 1<<19,
			[InspectorName("键鼠拆分")] KB_TakeLeft = 1 << 20,
		}

		public enum OpMode {
			[InspectorName("键鼠")] Keyboard = 0,
			[InspectorName("手柄")] Gamepad = 1,
		}

		/// <summary>
		/// WorkshopOpTipPanel.Show shows this tip if any of these bits is in the mask, but the
		/// fill-animation calls match it only when it equals the given value exactly.
		/// </summary>
		[SerializeField] private OpDefine Define;
		[SerializeField] private OpMode Mode;

		public OpDefine GetOp => Define;
	}
}
