/*
 * Stores game tuning values as a ScriptableObject asset, with DisplayName labels for the
 * inspector. ActorFactory reads EndlessMonsterSpeedUp through the static Instance.
 */
using UnityEngine;

namespace Dradavio {
	[CreateAssetMenu(fileName = "gameconfig", menuName = "Config/GameConfig", order = 4)]
	public class GameConfig : ScriptableObject {
		public static GameConfig Instance;

		[Header("死亡圈")]
		[DisplayName("初始宽")]
		public float DeathRingStartWidth = 30f;
		[DisplayName("最终宽")]
		public float DeathRingEndWidth = 15f;
		[DisplayName("横向缩圈速度(左右各自速度)")]
		public float DeathRingHorizontalSpeed = 0.3f;
		[DisplayName("初始高")]
		public float DeathRingStartHeight = 21f;
		[DisplayName("最终高")]
		public float DeathRingEndHeight = 10.5f;
		[DisplayName("纵向缩圈速度(上下各自速度)")]
		public float DeathRingVerticalSpeed = 0.21f;
		[DisplayName("普通怪物移除的距离")]
		public float RemoveDistance = 40f;
		[DisplayName("精英和BOSS加速时间间隔")]
		public float MonsterSpeedUpInterval = 10f;
		[DisplayName("精英和BOSS加速百分比")]
		public float MonsterSpeedUpValue = 8f;
		[DisplayName("无尽关卡每关提升生命值")]
		public int EndlessHpScale = 500;
		/// <summary>
		/// Gives the percentage points of extra speed per five-level step, which ActorFactory
		/// applies to endless-mode units.
		/// </summary>
		[DisplayName("无尽关卡BOSS关完成提升移速")]
		public int EndlessMonsterSpeedUp = 10;
    }


	/// <summary>
	/// Deriving from PropertyAttribute lets a Unity property drawer find this attribute, and Name
	/// holds the label text.
	/// </summary>
	public class DisplayName : PropertyAttribute
	{
		public readonly string Name;
		public DisplayName(string name)
		{
			Name = name;
		}
	}
}
