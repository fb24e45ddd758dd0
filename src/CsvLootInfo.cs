/*
 * Loot rows read their name and description from CM.GetCsvLocalizeLootInfo(tid) using the "name"
 * and "desc" keys.
 */
namespace Dradavio
{
	public class CsvLootInfo : CsvBase
	{
		public int tid;
		public ItemType type;
		public string icon;
		public string entryid;
		public string name => CM.GetCsvLocalizeLootInfo(tid).GetContent("name");
		public string desc => CM.GetCsvLocalizeLootInfo(tid).GetContent("desc");
		/// <summary>
		/// Always reads the Simplified Chinese text, whatever the current language is.
		/// </summary>
		public string debugName => CM.GetCsvLocalizeLootInfo(tid).GetContent("name", GameLanguage.Chinese_Simplified);
	}
}
