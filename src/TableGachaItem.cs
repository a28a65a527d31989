using SimpleSQL;

/// <summary>
/// Row model for a gacha prize: quantity of item_id given (gold for item 1), drawn by weight within
/// its group.
/// </summary>
public class TableGachaItem {

	public TableGachaItem() {}

		[PrimaryKey]
		public int id { get; set; }
		public int group_id { get; set; }
		public int item_id { get; set; }
		public int quantity { get; set; }
		public int weight { get; set; }

}
