using SimpleSQL;

/// <summary>
/// Row model for a photo: number is shown in the customer profile.
/// </summary>
public class TablePhotoCollection {

	public TablePhotoCollection() {}

		[PrimaryKey]
		public int photo_id { get; set; }
		public int number { get; set; }

}
