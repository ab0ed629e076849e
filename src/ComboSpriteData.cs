using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    /// <summary>
    /// All combo sprites, saved as XML next to the sprite list in BaseGame.DataPath. A combo
    /// sprite's index in comboSprites is its ID, which the editor's undo entries store.
    /// </summary>
    public class ComboSpriteData
    {
        public const string FILE_NAME = "ComboSpriteData.xml";

        public List<ComboSprite> comboSprites = new List<ComboSprite>();

        public ComboSpriteData()
        {
        }

        public static string FilePath
        {
            get { return Path.Combine(BaseGame.DataPath, FILE_NAME); }
        }

        /// <summary>
        /// Overwrites the file with the whole list.
        /// </summary>
        public void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(FilePath, settings))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// A missing file gives an empty list, so the first save creates it.
        /// </summary>
        public static ComboSpriteData Load()
        {
            if (!File.Exists(FilePath))
            {
                return new ComboSpriteData();
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(FilePath, settings))
            {
                return (ComboSpriteData)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Every tag used by any combo sprite once, sorted, after "All" at index 0. "All" keeps
        /// the list from being empty, which a category control cannot show.
        /// </summary>
        public List<string> GetSortedTagNames()
        {
            HashSet<string> unsortedTagNames = new HashSet<string>();
            foreach (ComboSprite comboSprite in comboSprites)
            {
                foreach (string tag in comboSprite.Tags)
                {
                    if (tag != "All")
                        unsortedTagNames.Add(tag);
                }
            }

            List<string> returnList = new List<string>(unsortedTagNames);
            returnList.Sort();
            returnList.Insert(0, "All");
            return returnList;
        }

        /// <summary>
        /// One shared serializer, since building an XmlSerializer for a type is costly.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(ComboSpriteData));
    }
}
