namespace UiPath.Excel.Activities.API.Models;

/// <summary>
/// Represents the options for splitting string in a sheet's range by columns.
/// </summary>
public class TextToColumnsOptions
{
	/// <summary>
	/// The type of string parsing. Choose 'Delimited' if the characters between values should
	/// separate them, or 'Fixed width' when all values have the same length.
	/// </summary>
	public TextToColumnsParsingType ParsingType { get; set; } = TextToColumnsParsingType.Delimited;

	/// <summary>
	/// When the parsing type is 'Fixed width', this parameter represents the number of
	/// characters per column after the splitting operation.
	/// </summary>
	public int NumberOfCharactersPerColumn { get; set; }

	/// <summary>
	/// When the parsing type is 'Delimited', this parameter represents the characters that
	/// are treated as separators.
	/// </summary>
	public TextToColumnsDelimiters ColumnsDelimiters { get; set; } = TextToColumnsDelimiters.All;

	/// <summary>
	/// Specifies whether to split the cells by line break.
	/// </summary>
	public bool SplitByLineBreak { get; set; }

	/// <summary>
	/// When <see cref="ColumnsDelimiters"/> is set to <see cref="TextToColumnsDelimiters.Other"/>,
	/// this parameter represents the splitting character.
	/// </summary>
	public char? OtherSeparator { get; set; }

	/// <summary>
	/// Specifies whether to treat consecutive delimiters as one.
	/// </summary>
	public bool ConsecutiveOperatorsAsOne { get; set; } = true;

	/// <summary>
	/// Specifies the character used to surround column values.
	/// </summary>
	public TextToColumnsTextQualifier TextQualifier { get; set; } = TextToColumnsTextQualifier.None;
}
