using SimpleSQL;

/// <summary>
/// Row model for the stamina shop: real_money 1 sells for price yen through billing and gives
/// amount gold; 0 is priced in gold.
/// </summary>
public class TableShopItems {

	public TableShopItems() {}

		[PrimaryKey]
		public string product_id { get; set; }
		public string name { get; set; }
		public string icon { get; set; }
		public int real_money { get; set; }
		public int price { get; set; }
		public int amount { get; set; }

}
