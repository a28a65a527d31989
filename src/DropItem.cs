using SimpleSQL;

/// <summary>
/// Row model for a drop prize: quantity of item_id given (gold for item 1), drawn by weight within
/// its group. type is the item type as text; rows of type "20" name the photo they carry.
/// </summary>
public class DropItem {

	public DropItem() {}

		[PrimaryKey]
		public int id { get; set; }
		public int group_id { get; set; }
		public int item_id { get; set; }
		public string type { get; set; }
		public int target_photo { get; set; }
		public int quantity { get; set; }
		public int weight { get; set; }

}
