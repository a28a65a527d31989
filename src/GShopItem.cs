using SimpleSQL;

/// <summary>
/// Row model for the gold shop: a pack of number item_id for price gold.
/// </summary>
public class GShopItem {

	public GShopItem() {}

		[PrimaryKey]
		public int item_id { get; set; }
		public int price { get; set; }
		public int number { get; set; }

}
