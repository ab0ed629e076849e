/*
 * Three behaviour states, ATTACKING, MOVING and IDLE, numbered from zero in that order.
 */
namespace MonoProtoFramework.Entity
{
	public enum BehaviourState
	{
		ATTACKING,
		MOVING,
		IDLE,
	}
}
