using SimpleSQL;

/// <summary>
/// Row model for the master items: type 1 gold and 2 ticket, 10 ingredients (item_group 1 batter,
/// 2 filling, 3 sauce), 20 photos.
/// </summary>
public class TableItems {

	public TableItems() {}

		[PrimaryKey]
		public int item_id { get; set; }
		public int type { get; set; }
		public int item_group { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string icon { get; set; }

}
