namespace MonoProtoFramework.Entity
{
	/// <summary>
	/// DOT is damage applied over time; STATUS acts on a resource such as mana.
	/// </summary>
	public enum ActionType 
	{
		DAMAGE,
		DOT,	//Damage Over Time
		HEAL,
		STATUS, //Resource e.g. Mana Drain
	}
}
