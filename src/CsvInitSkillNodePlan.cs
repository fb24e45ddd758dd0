/*
 * One configuration row: ReadStringCsv fills id and link_nodes, then Init stores SplitToIntArray's
 * result for link_nodes and '&' in GetLinkNodes.
 */
using UnityEngine;

namespace Dradavio
{
	/// <summary>
	/// <para>csv文件CsvInitSkillNodePlan.cs</para>
	/// <para>对应xml文件 技能真视野格子路线.xml</para>
	/// </summary>
	public class CsvInitSkillNodePlan: CsvBase
	{
		public int id;
		public string link_nodes;
		 
		public int[] GetLinkNodes;
		public override void Init ()
		{
			base.Init ();
			GetLinkNodes = Swift.FC.SplitToIntArray(link_nodes, new char[] { '&' });
		}
	}
}
