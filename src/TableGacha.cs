using SimpleSQL;

/// <summary>
/// Row model for a gacha: count draws for quantity gold.
/// </summary>
public class TableGacha {

	public TableGacha() {}

		[PrimaryKey]
		public int gacha_id { get; set; }
		public int count { get; set; }
		public int quantity { get; set; }

}
