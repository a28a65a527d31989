using SimpleSQL;

/// <summary>
/// Row model for a gimmick in a character's gimmick group, drawn by weight.
/// </summary>
public class TableGimmickGroups {

	public TableGimmickGroups() {}

		[PrimaryKey]
		public int id { get; set; }
		public int group_id { get; set; }
		public int gimmick_id { get; set; }
		public int weight { get; set; }

}
