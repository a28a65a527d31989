using SimpleSQL;

/// <summary>
/// Row model for a gimmick: identifier is LOCATION-SPEED-SIZE as CheckForBonus reads it, text the
/// hint the mascot says.
/// </summary>
public class TableGimmicks {

	public TableGimmicks() {}

		[PrimaryKey]
		public int gimmick_id { get; set; }
		public string identifier { get; set; }
		public string text { get; set; }

}
