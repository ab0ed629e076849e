using System.Collections.Generic;
using TiledCS;
using System.IO;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// Base class for UI World Maps.
    /// The world map logic is left up to the game to implement.
    /// </summary>
    public class UIWorldMapBase : UIElementBase {
        protected static TiledMap tiledMap;
        protected static Dictionary<string, TiledTileset> tilesets;

        public UIWorldMapBase(UIElementBase parent) : base(parent, false) {

        }

        /// <summary>
        /// Loads the world map. Should only be called once.
        /// </summary>
        public static void Load() {
            // The map and its tilesets are static, so every world map instance shares them.
            string mapFolder = Path.Combine(BaseGame.DataPath, "Map");
            tiledMap = new TiledMap(Path.Combine(mapFolder, "Map.tmx"));
            tilesets = new Dictionary<string, TiledTileset>();
            foreach (TiledMapTileset tileset in tiledMap.Tilesets) {
                // Tileset paths are resolved relative to the Map folder, and the tileset source is
                // used as the dictionary key.
                TiledTileset set = new TiledTileset(Path.Combine(mapFolder, tileset.source));
                // Dictionary.Add throws if two tilesets have the same source, and calling Load
                // again replaces the shared state.
                tilesets.Add(tileset.source, set);
            }
        }
    }
}
