/*
 * One character row mapped by SimpleSQL, with char_id as primary key. The numbered drop_itemgroup,
 * text_file and voice_file columns are separate integer properties, one per slot, rather than
 * collections, so a slot is chosen by property name.
 */
using UnityEngine;
using SimpleSQL;

public class TojoCharactersTable {
	public TojoCharactersTable() {}
		
		/// <summary>
		/// The key is char_id alone; name and filename are text, while the love, hate, drop, text
		/// and voice columns hold integers.
		/// </summary>
		[PrimaryKey]
		public int char_id { get; set; } 
		public string name { get; set; } 
		public string filename { get; set; }
		public int condition_rank { get; set; }
		public int stamina {get; set; }
		public int base_score { get; set; }
		public int gimmick_group { get; set; }
		public int love_top1 { get; set; }
		public int love_top2 { get; set; }
		public int hate_top1 { get; set; }
		public int hate_top2 { get; set; }
		public int base_gold { get; set; }
		/// <summary>
		/// Six drop group slots, numbered 1 to 6.
		/// </summary>
		public int drop_itemgroup1 { get; set; }
		public int drop_itemgroup2 { get; set; }
		public int drop_itemgroup3 { get; set; }
		public int drop_itemgroup4 { get; set; }
		public int drop_itemgroup5 { get; set; }
		public int drop_itemgroup6 { get; set; }
		public int text_file01 { get; set; }
		public int text_file02 { get; set; }
		public int text_file03 { get; set; }
		public int text_file04 { get; set; }
		public int text_file05 { get; set; }
		public int text_file06 { get; set; }
		public int text_file07 { get; set; }
		public int voice_file01 { get; set; }
		public int voice_file02 { get; set; }
		public int voice_file03 { get; set; }
		public int voice_file04 { get; set; }
		public int voice_file05 { get; set; }
		public int voice_file06 { get; set; }
		public int voice_file07 { get; set; }
		public string description { get; set; }
}
