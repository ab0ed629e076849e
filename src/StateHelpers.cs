/*
 * Declares four enums for text and tiles: eight directions plus NONE, three outline options, named
 * text styles, and nine grid positions with four corner pieces.
 */
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
    public enum TextDirection
    {
        DOWN, UP, LEFT, RIGHT, DOWNLEFT, DOWNRIGHT, UPLEFT, UPRIGHT, NONE
    }

	public enum TextOutlineOption { NONE, OUTLINE, FULLOUTLINE}

	public enum TextStyleEnum
    {
		HEADING,
		BODY,
		BODY_CONTRAST,
		ERROR,
		SPECIAL,
		EDITOR_BODY,
		EDITOR_HIGHLIGHT,
		EDITOR_BODY_CONTRAST,
		OUTLINED,
		SMALL_OUTLINED,
		SMALL,
		OUTLINED_CONTRAST,
		OUTLINED_SPECIAL,
		OUTLINED_ERROR,
		OUTLINED_GREEN,
		OUTLINED_PARTIAL,
		OUTLINED_GREYED,
		OUTLINED_BLUE,
		OUTLINED_PURPLE,
		ON_PAPER,
		CORRECT,
		HIDDEN,
		SMALL_OUTLINED_SPECIAL,
		CHAT_BODY,
		CHAT_HEADING,
		INVENTORY_QUANTITY,
		INVENTORY_QUANTITY_GRAYSCALE,
		ON_PAPER_DARK,
		BANNER_SHADOW,
		UI_GOLD,
		UI_LIGHT,
		ON_PAPER_LIGHT,
		/// <summary>
		/// MAX comes last, so its value, 32, equals the number of styles before it and can size one
		/// array slot per style.
		/// </summary>
		MAX,
    }

	public enum TilePosition
	{
		TopLeft, 
		Top, 
		TopRight, 
		MiddleLeft, 
		Middle, 
		MiddleRight,
		BottomLeft, 
		Bottom, 
		BottomRight,
		CornerTopLeft,
		CornerTopRight,
		CornerBottomLeft,
		CornerBottomRight,
		/// <summary>
		/// TileMax is 13, the count of the nine grid positions and four corners above it.
		/// </summary>
		TileMax,
	}
}
