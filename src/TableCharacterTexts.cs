using SimpleSQL;

/// <summary>
/// Row model for a character's line, referenced by the text_file columns of TojoCharactersTable.
/// </summary>
public class TableCharacterTexts {

	public TableCharacterTexts() {}

		[PrimaryKey]
		public int text_id { get; set; }
		public string text { get; set; }

}
