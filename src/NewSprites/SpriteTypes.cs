namespace MonoProtoFramework.NewSprites
{
	/// <summary>
	/// Byte-backed, so adding a value past 255 entries would overflow the underlying type.
	/// </summary>
	public enum SpriteTypes : byte
	{
		///Custom sprite atlases, requires attribute specified constructor
		Custom,
		
		///Automatically make a sprite atlas from an aseprite file
		Auto,
		
		///Legacy seasonal path that will load up .sprx, .spry, etc 
		Seasonal,
		
		///The image hasn't been put in a sprite atlas and will probably lag when loading sprite
		SingleImage,
		
		///Prevent the file browser from picking up on it
		Unknown,
		
		///Used for debug sprites
		ForceOld,

		///Sprites of the legacy sprite list, by their index in it
		Old,

		///Item icons, by item id
		Item,

		///Particle sprites, by id
		Particle,

		///The plain quad drawn for untextured shapes
		QUAD,

		///Tiles cut from a tile box source
		Tile
	}
}
