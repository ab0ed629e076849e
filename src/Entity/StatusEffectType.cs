/*
 * Lists three status effect kinds, MANA, DMG_OUT and DMG_IN, numbered from zero.
 */
namespace MonoProtoFramework.Entity
{
	public enum StatusEffectType
	{
		MANA,
		DMG_OUT,
		DMG_IN
	}
}
