namespace MonoProtoFramework.GUI
{
	/// <summary>
	/// Denotes what platform an element is used on.
	/// </summary>
	public enum ElementUsage
	{
		/// <summary>
		/// Element is PC specific and hidden on GameConsole.
		/// </summary>
		PC_Specific,
		/// <summary>
		/// Element is GC specific and hidden on PC.
		/// </summary>
		GC_Specific,
		/// <summary>
		/// Element is always visible, regardless of platform.
		/// </summary>
		Non_Specific
	}
}
