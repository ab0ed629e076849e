// Stand-in for TiledCS (a reader for the Tiled map editor's .tmx map and .tsx tileset XML
// formats). This is a stand-in, not the real library: it reads, with System.Xml, the map's list
// of tilesets and a tileset's basic description and image. The TiledLayerType enum of the same
// library lives in src/TiledCS/TiledLayerType.cs.
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace TiledCS
{
    /// <summary>
    /// A Tiled map (.tmx). Only the tileset references are read.
    /// </summary>
    public class TiledMap
    {
        /// <summary>
        /// The map's tilesets in file order.
        /// </summary>
        public TiledMapTileset[] Tilesets;

        /// <summary>
        /// Loads the map at path. A missing file throws FileNotFoundException; a file that is not
        /// a Tiled map throws InvalidDataException.
        /// </summary>
        public TiledMap(string path)
        {
            XmlElement map = TiledXml.LoadRoot(path, "map");
            XmlNodeList tilesetNodes = map.SelectNodes("tileset");
            Tilesets = new TiledMapTileset[tilesetNodes.Count];
            for (int i = 0; i < tilesetNodes.Count; i++)
            {
                XmlElement element = (XmlElement)tilesetNodes[i];
                Tilesets[i] = new TiledMapTileset
                {
                    firstgid = TiledXml.ReadInt(element, "firstgid", path),
                    source = TiledXml.ReadString(element, "source")
                };
            }
        }
    }

    /// <summary>
    /// A map's reference to a tileset: the first global tile id it covers and the tileset file,
    /// relative to the map. source is null for a tileset embedded in the map.
    /// </summary>
    public class TiledMapTileset
    {
        public int firstgid;
        public string source;
    }

    /// <summary>
    /// A Tiled tileset (.tsx): tile size and count, the layout of its image, and the image.
    /// </summary>
    public class TiledTileset
    {
        public string name;
        public int tilewidth;
        public int tileheight;
        public int tilecount;
        public int columns;
        public int spacing;
        public int margin;
        /// <summary>
        /// The tileset's single image; null for a collection-of-images tileset.
        /// </summary>
        public TiledImage image;

        /// <summary>
        /// Loads the tileset at path. A missing file throws FileNotFoundException; a file that is
        /// not a Tiled tileset throws InvalidDataException.
        /// </summary>
        public TiledTileset(string path)
        {
            XmlElement tileset = TiledXml.LoadRoot(path, "tileset");
            name = TiledXml.ReadString(tileset, "name");
            tilewidth = TiledXml.ReadInt(tileset, "tilewidth", path);
            tileheight = TiledXml.ReadInt(tileset, "tileheight", path);
            tilecount = TiledXml.ReadInt(tileset, "tilecount", path);
            columns = TiledXml.ReadInt(tileset, "columns", path);
            spacing = TiledXml.ReadInt(tileset, "spacing", path);
            margin = TiledXml.ReadInt(tileset, "margin", path);

            XmlElement imageElement = tileset.SelectSingleNode("image") as XmlElement;
            if (imageElement != null)
            {
                image = new TiledImage
                {
                    source = TiledXml.ReadString(imageElement, "source"),
                    width = TiledXml.ReadInt(imageElement, "width", path),
                    height = TiledXml.ReadInt(imageElement, "height", path)
                };
            }
        }
    }

    /// <summary>
    /// An image used by a tileset; source is relative to the tileset file.
    /// </summary>
    public class TiledImage
    {
        public string source;
        public int width;
        public int height;
    }

    internal static class TiledXml
    {
        /// <summary>
        /// Loads the XML file at path and returns its root element, which must be named
        /// rootName.
        /// </summary>
        public static XmlElement LoadRoot(string path, string rootName)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Tiled file not found: " + path, path);
            }

            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != rootName)
            {
                throw new InvalidDataException("'" + path + "' is not a Tiled " + rootName + " file (root element is not <" + rootName + ">).");
            }
            return root;
        }

        /// <summary>
        /// The attribute's text, or null when it is absent.
        /// </summary>
        public static string ReadString(XmlElement element, string attribute)
        {
            return element.HasAttribute(attribute) ? element.GetAttribute(attribute) : null;
        }

        /// <summary>
        /// The attribute as an integer, 0 when absent (Tiled leaves out attributes at their
        /// default); a value that is not an integer throws InvalidDataException.
        /// </summary>
        public static int ReadInt(XmlElement element, string attribute, string path)
        {
            if (!element.HasAttribute(attribute))
            {
                return 0;
            }
            string text = element.GetAttribute(attribute);
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new InvalidDataException("'" + path + "': <" + element.Name + "> attribute " + attribute + "=\"" + text + "\" is not an integer.");
            }
            return value;
        }
    }
}
