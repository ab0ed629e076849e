/*
 * Three Tiled layer kinds, ObjectLayer, TileLayer and ImageLayer, numbered from zero.
 */
namespace TiledCS
{
	public enum TiledLayerType
	{
		ObjectLayer,
		TileLayer,
		ImageLayer
	}
}
