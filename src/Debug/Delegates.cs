namespace MonoProtoFramework.Debug
{
	/// <summary>
	/// Represents the method that will handle the debug menu callbacks.
	/// </summary>
	public delegate void MenuCallbackHandler();
}
