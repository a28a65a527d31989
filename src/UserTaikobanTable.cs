using SimpleSQL;

/// <summary>
/// Row model for the stamp (taste level) last earned with each character; one row per char_id.
/// </summary>
public class UserTaikobanTable {

	public UserTaikobanTable() {}

		public string user_id { get; set; }
		[PrimaryKey]
		public int char_id { get; set; }
		public int taikoban { get; set; }

}
