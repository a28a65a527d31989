/*
 * One user record for SimpleSQL, keyed by the integer id while user_id is a separate string; gold
 * and gold_free, stamina and max_stamina are kept as separate integers.
 */
using UnityEngine;
using SimpleSQL;

public class UserTable {

	public UserTable() {}
		[PrimaryKey]
		public int id { get; set; } 
		public string user_id { get; set; } 
		public string device { get; set; }
		public string branch { get; set; }
		public string total_score { get; set; }
		public int rank {get; set; }
		public int gold { get; set; }
		public int gold_free { get; set; }
		public int stamina { get; set; } 
		public int max_stamina { get; set; }
		public string created_at { get; set; } 
		public string updated_at { get; set; } 
	
}
