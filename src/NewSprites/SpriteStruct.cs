/*
 * Value handle naming one sprite either by group and name or by id and SpriteTypes. It caches the
 * sprite's SourceSize so it can draw at double size through SpriteSheets. SpriteSheets.Init must
 * have run before any constructor that calls SetSize.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace MonoProtoFramework.NewSprites
{

    public struct SpriteStruct
    {

        private int id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string name;
        string group;
        public string Name { get => name; private set => name = value; }
        /// <summary>
        /// Setting Id re-reads the size, but when Name is set the name lookup is used instead.
        /// </summary>
        public int Id { get => id; set { id = value; SetSize(); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SpriteTypes type;
        public SpriteTypes Type { get => type; private set => type = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Point location;
        public Point Location { get => location; set => location = value; }

        private Point size;
         [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private Color color;
        public Color Color { get => color; set => color = value; }

        /// <summary>
        /// Does not call SetSize, so size stays zero until Id is set.
        /// </summary>
        public SpriteStruct(SpriteTypes type)
        {
            id = 0;
            Type = type;
            Location = Point.Zero;
            size = Point.Zero;
            color = Color.White;
            group = null;
            Name = null;
            TryAlts = true;
        }

        /// <summary>
        /// The name lookup wins whenever Name is set. The id lookup indexes SpritesById unchecked,
        /// so a type with no array or an out-of-range id throws, and a null slot throws on
        /// SourceSize. Negative ids leave size unchanged.
        /// </summary>
        void SetSize()
        {
            if (Name != null)
                size = SpriteSheets.SpritesByName[group][Name].SourceSize;
            else
                if (id >= 0)
               size = SpriteSheets.SpritesById[Type][id].SourceSize;
        }

        public SpriteStruct(int id, SpriteTypes type, Point? location = null)
        {
            this.id = id;
            this.Type = type;
            this.Location = location ?? Point.Zero;
            this.size = Point.Zero;
            TryAlts = true;
            color = Color.White;
            group = null;
            Name = null;
            SetSize();
        }

        /// <summary>
        /// new sprite struct, must have defined
        /// <remarks>
        /// -group
        /// </remarks>
        /// <remarks>
        /// -name
        /// </remarks>
        /// </summary>
        public SpriteStruct(string group, string name, Point? location = null)
        {
            this.id = 0;
            // Name-based structs draw through group and name, so Type is set to Unknown here.
            this.Type = SpriteTypes.Unknown;
            this.group = group;
            this.Name = name;
            this.Location = location ?? Point.Zero;
            this.size = Point.Zero;
            TryAlts = true;
            color = Color.White;
            SetSize();
        }

        /// <summary>
        /// Draws with standard position and doubled size
        /// </summary>
        public void Draw()
        {
            // Size (16,24) at Location (100,50) draws into the rectangle (100,50,32,48).
            if (Name != null)
                SpriteSheets.DrawFrame(group, Name, new Rectangle(Location, size * new Point(2)), color, tryAlts: TryAlts);
            else
                SpriteSheets.DrawFrame(Id, Type, new Rectangle(Location, size * new Point(2)), color, tryAlts: TryAlts);
        }
        /// <summary>
        /// Draws in given rectangle
        /// </summary>
        public void Draw(Rectangle location)
        {
            if (Name != null)
                SpriteSheets.DrawFrame(group, Name, location, color, tryAlts: TryAlts);
            else
                SpriteSheets.DrawFrame(Id, Type, location, color, tryAlts: TryAlts);
        }

        /// <summary>
        /// Builds the same doubled rectangle from Location and the cached size as Draw().
        /// </summary>
        public void DrawFullScreen()
        {
            if (Name != null)
                SpriteSheets.DrawFrame(group, Name, new Rectangle(Location, size * new Point(2)), color, tryAlts: TryAlts);
            else
                SpriteSheets.DrawFrame(Id, Type, new Rectangle(Location, size * new Point(2)), color, tryAlts: TryAlts);
        }

        public bool TryAlts;
    }
}
