/*
 * One item row for SimpleSQL; the primary key is item_id alone, not user_id.
 */
using UnityEngine;
using SimpleSQL;

public class UserItemsTable {

	public UserItemsTable() {}
		
		public string user_id { get; set; } 
		public int type { get; set; }
		[PrimaryKey]
		public int item_id { get; set; }
		public int quantity { get; set; }
		public string updated_timestamp { get; set; } 
	
}
