/*
 * Holds an editable chain of nodes, either closed (a polygon) or open (a polyline), that can be
 * built from a rectangle, an oval or a saved string, edited with the mouse and keyboard,
 * hit-tested, saved back to text and drawn as outlines, a filled fan or a widened strip. Editing
 * is a small state machine: BeginEdit enters Selecting, and each Update runs zoom keys, width keys
 * and hover tests. A left click grabs a node or inserts one and moves to Grabbed; releasing the
 * button returns to Selecting. After nodes move, UpdateOuters refreshes the normals and angles,
 * and SetMaxLimitNodes caches the extreme nodes that Bounds, Center and PointInside use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
    public class Polygon
    {
        /// <summary>
        /// One effect object is shared by every polygon and is created the first time PolyDraw or
        /// PolyDrawWaterFlow runs.
        /// </summary>
        private static BasicEffect basicEffect;
        /// <summary>
        /// Editing mode that decides which branch Update takes; None makes Update do nothing.
        /// </summary>
        private States state;
        /// <summary>
        /// Both are -1 when nothing is hovered: selectedNode indexes a node under the cursor, and
        /// addNewNodeAfter indexes the node whose edge midpoint is under the cursor.
        /// </summary>
        private int selectedNode, addNewNodeAfter;
        /// <summary>
        /// Index of the node the camera last jumped to; the period and comma keys step it with
        /// wrap-around.
        /// </summary>
        private int zoomToNode;
        /// <summary>
        /// Grid step for dragged nodes; values of 1 or less turn snapping off.
        /// </summary>
        private int snapSize;

        /// <summary>
        /// When open is true, there is no edge from the last node back to the first when measuring
        /// length or drawing outlines.
        /// </summary>
        private bool open, canEditWidth, canEditSpeed;
        /// <summary>
        /// Color is used for outlines and node rings, and PolyColor for the filled triangles drawn
        /// by PolyDraw.
        /// </summary>
        public Color Color, PolyColor;
        public List<Node> Nodes = new List<Node>();
        /// <summary>
        /// Vertex and index buffers reused between frames. PolyDraw sizes them by node count and
        /// PolyDrawWaterFlow by six times that, so each method rebuilds them when the other filled
        /// them last.
        /// </summary>
        private VertexPositionColor[] verts;
        private short[] inds;
        [XmlIgnore]
        public Node TopNode { get; private set; }
        [XmlIgnore]
        public Node BottomNode { get; private set; }
        [XmlIgnore]
        public Node LeftNode { get; private set; }
        [XmlIgnore]
        public Node RightNode { get; private set; }
        /// <summary>
        /// The bounding box is built from the four cached extreme nodes, and coordinates are
        /// truncated to int. For example, nodes at (10.7, 5) and (50, 40) give X 10, Y 5, width
        /// (int)39.3 = 39 and height 35.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                // The limit nodes are null after the parameterless or copy constructor, so they
                // are computed on first use.
                if (LeftNode == null)
                    SetMaxLimitNodes();
                return new Rectangle((int)LeftNode.Position.X, (int)TopNode.Position.Y, (int)(RightNode.Position.X - LeftNode.Position.X), (int)(BottomNode.Position.Y - TopNode.Position.Y));
            }
        }
        public Point Center
        {
            get
            {
                return Bounds.Center;
            }
        }
        public int Type { get; set; }

        public enum LoadType
        {
            FilePath,
            StringData
        }
        private bool editedThisFrame;

        /// <summary>
        /// Used when no data is given; with an empty node list the limit nodes stay null until
        /// Bounds asks again.
        /// </summary>
        public Polygon()
        {
            SetMaxLimitNodes();
        }

        public Polygon(Rectangle initialSize, int type = 0, bool open = false, bool canEditWidth = false, bool canEditSpeed = false)
        {
            Reset();
            Type = type;
            this.open = open;
            this.canEditSpeed = canEditSpeed;
            this.canEditWidth = canEditWidth;
            // The nodes run top-left, top-right, then bottom-right and bottom-left. An open
            // polygon keeps only the top edge.
            Nodes = new List<Node>(16) {
                new Node(initialSize.X, initialSize.Y),
                new Node(initialSize.X + initialSize.Width, initialSize.Y)
            };
            if (!open)
            {
                Nodes.Add(new Node(initialSize.X + initialSize.Width, initialSize.Y + initialSize.Height));
                Nodes.Add(new Node(initialSize.X, initialSize.Y + initialSize.Height));
            }
            // Normals need the full node list, and Bounds needs the limit nodes, so both are
            // refreshed once all nodes exist.
            UpdateOuters();
            SetMaxLimitNodes();
        }

        public Polygon(LoadType loadType, String data, bool canEditWidth, bool canEditSpeed)
        {
            // Either path calls Reset and replaces the node list. The edit flags are set
            // afterwards, so the loaded data never decides them.
            if (loadType == LoadType.FilePath)
                LoadFromFile(data);
            else
                ConfigureFromString(data);
            this.canEditWidth = canEditWidth;
            this.canEditSpeed = canEditSpeed;
        }

        /// <summary>
        /// Makes a deep copy of the nodes, with their normals, width and speed, along with type,
        /// open flag and colors. Edit flags and snap size start at their defaults, and the limit
        /// nodes are found lazily.
        /// </summary>
        public Polygon(Polygon existing)
        {
            Reset();
            Type = existing.Type;
            open = existing.open;
            Color = existing.Color;
            PolyColor = existing.PolyColor;
            Nodes = new List<Node>();
            foreach (Node node in existing.Nodes)
                Nodes.Add(new Node(node));
        }

        /// <summary>
        /// The base rectangle gives four nodes and one more is added, so the result always has at
        /// least five nodes, or exactly the requested count when that is higher. With the default
        /// 18, the list grows from 5 to 18 zero-position nodes, which SetOval then places.
        /// </summary>
        public static Polygon CreateForOval(Rectangle bounds, int nodes = 18)
        {
            Polygon polygon = new Polygon(new Rectangle(0, 0, 1, 1));
            polygon.Nodes.Add(new Node(0, 0));
            while (polygon.Nodes.Count < nodes)
                polygon.Nodes.Add(new Node(0, 0));
            polygon.SetOval(bounds);
            return polygon;
        }

        /// <summary>
        /// Zero sizes are raised to 1 so the height-to-width ratio never divides by zero.
        /// </summary>
        public void SetOval(Rectangle bounds)
        {
            if (bounds.Width == 0)
                bounds.Width = 1;
            if (bounds.Height == 0)
                bounds.Height = 1;
            float ratio = (float)bounds.Height / bounds.Width;
            float nodeCount = Nodes.Count;
            // Node i sits at angle i/n of a full turn from the center. The offset VectorMath.Move
            // gives for that angle and the full width is scaled by (1, ratio) and halved. For a
            // 100 by 50 box the ratio is 0.5, so the y offsets shrink to half the x offsets.
            for (int i = 0; i < nodeCount; i++)
                Nodes[i].Position = bounds.Center.ToVector2() + VectorMath.Move(MathHelper.ToRadians(i / nodeCount * 360), bounds.Width) * new Vector2(1, ratio) / 2f;
            SetMaxLimitNodes();
        }

        /// <summary>
        /// Sums the distances between consecutive nodes and adds the closing edge from the last
        /// node back to the first only when the polygon is closed.
        /// </summary>
        public float Length()
        {
            float length = 0;
            for (int i = 0; i < Nodes.Count - 1; i++)
                length += Vector2.Distance(Nodes[i].Position, Nodes[i + 1].Position);
            if (!open)
                length += Vector2.Distance(Nodes[0].Position, Nodes[Nodes.Count - 1].Position);
            return length;
        }

        /// <summary>
        /// A missing file is not an error: the polygon keeps an empty node list.
        /// </summary>
        private void LoadFromFile(String filePath)
        {
            Reset();
            if (File.Exists(filePath))
            {
                using (StreamReader streamReader = new StreamReader(filePath))
                {
                    ConfigureFromString(streamReader.ReadToEnd());
                }
            }
        }

        public void SnapTo(int snapSize)
        {
            this.snapSize = snapSize;
        }

        /// <summary>
        /// Parses "x,y,..." node data, then "|type" and "|open" parts. A "v2_" prefix means four
        /// numbers per node (x, y, width, speed); without it there are only x and y, and the
        /// defaults are used. For example, "v2_10,20,32,0.25,30,40,32,0.25|1|0" gives two nodes,
        /// Type 1, and a closed polygon.
        /// </summary>
        private void ConfigureFromString(String data)
        {
            Reset();
            bool canEditWidthSpeed = data.StartsWith("v2_");
            int skip = 2;
            if (canEditWidthSpeed)
            {
                data = data.Remove(0, 3);
                skip = 4;
            }
            String[] dataParts = data.Split('|');

            //load nodes
            String[] nodes = dataParts[0].Split(',');
            // skip is the number of values per node, so this is the node count used as the initial
            // capacity.
            Nodes = new List<Node>(nodes.Length / skip);
            for (int i = 0; i < nodes.Length; i += skip)
            {
                float width = canEditWidthSpeed ? UtilityFunctions.ParseFloat(nodes[i + 2]) : Node.DefaultWidth;
                float speed = canEditWidthSpeed ? UtilityFunctions.ParseFloat(nodes[i + 3]) : Node.DefaultSpeed;
                // A stored speed of exactly 8 is replaced by the default speed.
                if (speed == 8) speed = Node.DefaultSpeed;
                Nodes.Add(new Node(UtilityFunctions.ParseFloat(nodes[i]), UtilityFunctions.ParseFloat(nodes[i + 1]), width, speed));
            }

            //load type
            if (dataParts.Length > 1)
                Type = UtilityFunctions.ParseInt(dataParts[1]);
            // Any value above zero marks the polygon as open; missing parts leave Type and open
            // unchanged.
            if (dataParts.Length > 2)
                open = UtilityFunctions.ParseInt(dataParts[2]) > 0;

            UpdateOuters();
            SetMaxLimitNodes();
        }

        /// <summary>
        /// Selections are cleared because their indexes would be meaningless for a new node list.
        /// </summary>
        private void Reset()
        {
            Nodes?.Clear();
            selectedNode = -1;
            addNewNodeAfter = -1;
        }

        public void SaveToFile(String filePath, String prepend)
        {
            using (StreamWriter sw = new StreamWriter(filePath))
            {
                sw.Write(GetSaveString(prepend));
            }
        }

        /// <summary>
        /// Writes the "v2_" format that ConfigureFromString reads: invariant-culture numbers, so
        /// the decimal point does not depend on locale, then type, then 1 or 0 for open. Any
        /// prepend text goes before the version marker.
        /// </summary>
        public String GetSaveString(String prepend)
        {
            StringBuilder body = new StringBuilder();
            if (prepend != null)
                body.Append(prepend);
            body.Append("v2_");
            foreach (Node node in Nodes)
            {
                body.Append(node.Position.X.ToString(CultureInfo.InvariantCulture));
                body.Append(",");
                body.Append(node.Position.Y.ToString(CultureInfo.InvariantCulture));
                body.Append(",");
                body.Append(node.Width.ToString(CultureInfo.InvariantCulture));
                body.Append(",");
                body.Append(node.Speed.ToString(CultureInfo.InvariantCulture));
                body.Append(",");
            }
            // Drops the comma written after the last node's speed.
            body.Remove(body.Length - 1, 1);
            body.Append("|");
            body.Append(Type);
            body.Append("|");
            body.Append(open ? "1" : "0");
            return body.ToString();
        }

        public void BeginEdit()
        {
            state = States.Selecting;
        }

        public void EndEdit()
        {
            state = States.None;
        }

        /// <summary>
        /// Returns whether the cursor interacted with the polygon this frame. editedThisFrame is
        /// cleared first, and the state handlers set it.
        /// </summary>
        public bool Update(bool readOnly, bool convertToScreenSpace = true)
        {
            editedThisFrame = false;
            switch (state)
            {
                case States.None:
                    return false;
                case States.Selecting:
                    // Width and zoom keys run before the hit test, so they act on the node
                    // selected in the previous frame.
                    UpdateZoomTos();
                    UpdateWidths();
                    UpdateSelecting(readOnly, convertToScreenSpace);
                    break;
                case States.Grabbed:
                    UpdateGrabbed(convertToScreenSpace);
                    break;
            }
            return editedThisFrame;
        }

        /// <summary>
        /// The selection is recomputed from scratch every frame. Hit tests use an 8-pixel radius,
        /// in screen space when converting, and a node hit takes priority over an edge midpoint.
        /// </summary>
        private void UpdateSelecting(bool readOnly, bool convertToScreenSpace)
        {
            selectedNode = -1;
            addNewNodeAfter = -1;
            for (int i = 0; i < Nodes.Count; i++)
                if (Vector2.Distance(convertToScreenSpace ? BaseGame.gameInstance.ConvertToScreenSpace(Nodes[i].Position) : Nodes[i].Position, BaseGame.mouseInput.MousePosition.Location.ToVector2()) < 8)
                {
                    selectedNode = i;
                    break;
                }
            if (selectedNode == -1)
            {
                // The midpoint test also covers the edge from the last node back to node 0, even
                // when the polygon is open.
                for (int i = 0; i < Nodes.Count; i++)
                {
                    Node node = Nodes[i];
                    Node nextNode = i < Nodes.Count - 1 ? Nodes[i + 1] : Nodes[0];
                    Vector2 check = (node.Position + nextNode.Position) / 2;
                    if (convertToScreenSpace)
                        check = BaseGame.gameInstance.ConvertToScreenSpace(check);
                    if (Vector2.Distance(check, BaseGame.mouseInput.MousePosition.Location.ToVector2()) < 8)
                    {
                        // Hovering near a midpoint already counts as an interaction, even in
                        // read-only mode, where no insertion is armed.
                        editedThisFrame = true;
                        if (!readOnly)
                            addNewNodeAfter = i;
                        break;
                    }
                }
            }
            // The else below belongs to the inner if, so a right click only counts when a node is
            // hovered.
            if (selectedNode >= 0)
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                {
                    editedThisFrame = true;
                    if (!readOnly)
                        state = States.Grabbed;
                }
                else if (BaseGame.mouseInput.MouseRightButtonJustPressed)
                {
                    editedThisFrame = true;
                    if (!readOnly)
                    {
                        // A node is removed only while more than three remain; otherwise a banner
                        // explains the limit.
                        if (Nodes.Count > 3)
                            Nodes.RemoveAt(selectedNode); //don't allow less than 3 nodes
                        else
                            BaseGame.AddBanner("Polygon must have at least 3 nodes", Color.Orange);
                    }
                }
            if (addNewNodeAfter >= 0)
                if (BaseGame.mouseInput.MouseLeftButtonJustPressed)
                {
                    editedThisFrame = true;
                    if (!readOnly)
                    {
                        try
                        {
                            Vector2 pos = convertToScreenSpace ? BaseGame.gameInstance.ConvertToWorldSpace(BaseGame.mouseInput.MousePosition.Location.ToVector2()) : BaseGame.mouseInput.MousePosition.Location.ToVector2();
                            // The new node goes right after the hovered edge's first node. Its
                            // width is the average of the two endpoint widths (the modulo wraps
                            // the closing edge to node 0), and it copies the first node's speed.
                            // It is then grabbed at once, so the same click starts dragging it.
                            Nodes.Insert(addNewNodeAfter + 1, new Node(pos.X, pos.Y, (Nodes[addNewNodeAfter].Width + Nodes[(addNewNodeAfter + 1) % Nodes.Count].Width) / 2, Nodes[addNewNodeAfter].Speed));
                            selectedNode = addNewNodeAfter + 1;
                            addNewNodeAfter = -1;
                            state = States.Grabbed;
                        }
                        catch { }
                    }
                }
        }

        /// <summary>
        /// The grabbed node follows the cursor each frame, converted to world space when needed.
        /// </summary>
        private void UpdateGrabbed(bool convertToScreenSpace)
        {
            Nodes[selectedNode].Position = convertToScreenSpace ? BaseGame.gameInstance.ConvertToWorldSpace(BaseGame.mouseInput.MousePosition.Location.ToVector2()) : BaseGame.mouseInput.MousePosition.Location.ToVector2();
            if (snapSize > 1 && !BaseGame.IsKeyDown(Keys.LeftControl, false))
            {
                // Snapping truncates toward zero. With a snap of 16, 37.5 becomes (int)2.34 × 16 =
                // 32 and -5 becomes 0. Holding LeftControl skips snapping.
                Nodes[selectedNode].Position.X = (int)(Nodes[selectedNode].Position.X / snapSize) * snapSize;
                Nodes[selectedNode].Position.Y = (int)(Nodes[selectedNode].Position.Y / snapSize) * snapSize;
            }
            // Releasing the left button ends the drag only after this frame's move has been
            // applied.
            if (!BaseGame.mouseInput.mouseLeftPressed)
                state = States.Selecting;
            UpdateOuters();
            SetMaxLimitNodes();
        }

        /// <summary>
        /// All edge normals must be updated before any vertex normal, because UpdateNormals reads
        /// the previous node's edgeNormal.
        /// </summary>
        private void UpdateOuters()
        {
            for (int i = 0; i < Nodes.Count; i++)
                Nodes[i].UpdateEdgeNormals(i, open, Nodes);
            for (int i = 0; i < Nodes.Count; i++)
                Nodes[i].UpdateNormals(i, open, Nodes);
        }

        private void SetMaxLimitNodes()
        {
            //gets the nodes that are at the "limits" of the polygon, so we can only get them once instead of every frame
            TopNode = null;
            BottomNode = null;
            LeftNode = null;
            RightNode = null;
            // When nodes tie, the strict comparisons keep the first node found. An empty list
            // leaves all four limit nodes null.
            foreach (Node node in Nodes)
            {
                if (TopNode == null || node.Position.Y < TopNode.Position.Y)
                    TopNode = node;
                if (BottomNode == null || node.Position.Y > BottomNode.Position.Y)
                    BottomNode = node;
                if (LeftNode == null || node.Position.X < LeftNode.Position.X)
                    LeftNode = node;
                if (RightNode == null || node.Position.X > RightNode.Position.X)
                    RightNode = node;
            }
        }

        /// <summary>
        /// Only acts when width editing is allowed and a node is hovered. Bracket keys change the
        /// width by 1, or by 8 with RightShift held. F and S change the speed by 0.05, and the
        /// speed keys are also gated by canEditWidth.
        /// </summary>
        private void UpdateWidths()
        {
            if (canEditWidth && selectedNode >= 0)
            {
                //width
                if (BaseGame.IsKeyDown_Old(Keys.OemCloseBrackets, false))
                    Nodes[selectedNode].ChangeWidth(BaseGame.IsKeyDown_Old(Keys.RightShift, false) ? 8 : 1);
                if (BaseGame.IsKeyDown_Old(Keys.OemOpenBrackets, false))
                    Nodes[selectedNode].ChangeWidth(BaseGame.IsKeyDown_Old(Keys.RightShift, false) ? -8 : -1);
                if (BaseGame.IsKeyJustDown_Old(Keys.F))
                    Nodes[selectedNode].ChangeSpeed(0.05f);
                if (BaseGame.IsKeyJustDown_Old(Keys.S))
                    Nodes[selectedNode].ChangeSpeed(-0.05f);
            }
        }

        private void UpdateZoomTos()
        {
            bool update = false;
            if (BaseGame.WasKeyPressed_Old(Keys.OemPeriod, false))
            {
                zoomToNode++;
                update = true;
            }
            if (BaseGame.WasKeyPressed_Old(Keys.OemComma, false))
            {
                zoomToNode--;
                update = true;
            }
            // Stepping one past either end wraps around; for example, a comma press at node 0
            // moves to the last node.
            if (zoomToNode == -1)
                zoomToNode = Nodes.Count - 1;
            if (zoomToNode == Nodes.Count)
                zoomToNode = 0;

            // The camera centers on the chosen node and resets to zoom 1 only when a key was
            // pressed, not on every frame.
            if (update)
            {
                Point point = Nodes[zoomToNode].Position.ToPoint();
                BaseGame.camera.SetNewMidPoint(point.X, point.Y, false);
                BaseGame.camera.Zoom = 1f;
            }
        }

        /// <summary>
        /// Returns true only when at least one corner of the rectangle is inside. A rectangle that
        /// straddles the shape with all four corners outside gives false.
        /// </summary>
        public bool IntersectsSmallerRect(Rectangle rectangle)
        {
            return (PointInside(new Point(rectangle.Left, rectangle.Top)) ||
                PointInside(new Point(rectangle.Right, rectangle.Top)) ||
                PointInside(new Point(rectangle.Left, rectangle.Bottom)) ||
                PointInside(new Point(rectangle.Right, rectangle.Bottom)));
        }

        public bool PointInside(Point pos, bool alsoTestCentreCircle = false)
        {
            return PointInside(pos.ToVector2(), alsoTestCentreCircle);
        }

        /// <summary>
        /// When asked, a point within 32 units of the average node position counts as inside.
        /// Otherwise, points outside Bounds are rejected before the even-odd ray test. That test
        /// always treats the shape as closed, whatever the open flag says.
        /// </summary>
        public bool PointInside(Vector2 pos, bool alsoTestCentreCircle = false)
        {
            if (alsoTestCentreCircle)
            {
                Vector2 centre = Vector2.Zero;
                foreach (Node node in Nodes)
                    centre += node.Position;
                centre /= Nodes.Count;
                if (Vector2.Distance(pos, centre) < 32)
                    return true;
            }

            if (!Bounds.Contains(pos))
                return false;

            bool result = false;
            int j = Nodes.Count() - 1;
            for (int i = 0; i < Nodes.Count(); i++)
            {
                // Edge j to i counts if it crosses the horizontal line through pos and the
                // crossing lies left of pos. The strict and non-strict bounds count a shared
                // vertex once. For the square (0,0), (10,0), (10,10), (0,10) and the point (5,5),
                // only the left edge crosses left of x 5, so there is one toggle and the point is
                // inside.
                if ((Nodes[i].Position.Y < pos.Y && Nodes[j].Position.Y >= pos.Y) || (Nodes[j].Position.Y < pos.Y && Nodes[i].Position.Y >= pos.Y))
                    if (Nodes[i].Position.X + (pos.Y - Nodes[i].Position.Y) / (Nodes[j].Position.Y - Nodes[i].Position.Y) * (Nodes[j].Position.X - Nodes[i].Position.X) < pos.X)
                        result = !result;
                j = i;
            }
            return result;
        }

        public void Draw(BaseGame game, bool readOnly, bool drawNodes = true, bool convertToScreenSpace = true)
        {
            // In read-only mode, red replaces the polygon's own color for the highlighted node
            // ring.
            Color color = readOnly ? Color.Red : Color;
            // Open shapes draw Count-1 edges. Closed shapes draw Count edges, and the last one
            // wraps to node 0.
            for (int i = 0; i < (open ? Nodes.Count - 1 : Nodes.Count); i++)
            {
                Node node = Nodes[i];
                Node nextNode = i < Nodes.Count - 1 ? Nodes[i + 1] : Nodes[0];
                // Culling is applied only in screen-space mode, where IsOnScreen has meaning.
                if (convertToScreenSpace && NodeLineOffScreen(node, nextNode, ref game))
                    continue;
                Vector2 nodePos = convertToScreenSpace ? game.ConvertToScreenSpace(node.Position) : node.Position;
                Vector2 nodeRightPos = convertToScreenSpace ? game.ConvertToScreenSpace(node.WidePosition(true)) : node.WidePosition(true);
                Vector2 nodeLeftPos = convertToScreenSpace ? game.ConvertToScreenSpace(node.WidePosition(false)) : node.WidePosition(false);
                Vector2 nextPos = convertToScreenSpace ? game.ConvertToScreenSpace(nextNode.Position) : nextNode.Position;
                Vector2 nextNodeRightPos = convertToScreenSpace ? game.ConvertToScreenSpace(nextNode.WidePosition(true)) : nextNode.WidePosition(true);
                Vector2 nextNodeLeftPos = convertToScreenSpace ? game.ConvertToScreenSpace(nextNode.WidePosition(false)) : nextNode.WidePosition(false);
                // A 5-by-5 grid of black copies offset from -4 to 4 pixels forms a dark border
                // under the colored line drawn last. The width side lines get the same border when
                // width editing is on.
                for (int xShift = -4; xShift <= 4; xShift += 2)
                    for (int yShift = -4; yShift <= 4; yShift += 2)
                    {
                        game.DrawLine(Color.Lerp(Color.Transparent, Color.Black, 1), nodePos + new Vector2(xShift, yShift), nextPos + new Vector2(xShift, yShift), 2);
                        if (canEditWidth)
                        {
                            game.DrawLine(Color.Lerp(Color.Transparent, Color.Black, 1), nodeLeftPos + new Vector2(xShift, yShift), nextNodeLeftPos + new Vector2(xShift, yShift), 2);
                            game.DrawLine(Color.Lerp(Color.Transparent, Color.Black, 1), nodeRightPos + new Vector2(xShift, yShift), nextNodeRightPos + new Vector2(xShift, yShift), 2);
                        }
                    }
                game.DrawLine(Color.Lerp(Color.Transparent, Color, 1), nodePos, nextPos, 2);
            }
            if (drawNodes)
                for (int i = 0; i < Nodes.Count; i++)
                {
                    Node node = Nodes[i];
                    if (convertToScreenSpace && NodeOffScreen(node, ref game))
                        continue;
                    bool selected = selectedNode == i;
                    Node nextNode = i < Nodes.Count - 1 ? Nodes[i + 1] : Nodes[0];
                    // A 3-by-3 grid of black rings outlines each node ring. Selected nodes get a
                    // larger, thicker ring.
                    for (int xShift = -2; xShift <= 2; xShift += 2)
                        for (int yShift = -2; yShift <= 2; yShift += 2)
                            game.DrawCircle((convertToScreenSpace ? game.ConvertToScreenSpace(node.Position) : node.Position) + new Vector2(xShift, yShift), selected ? 10 : 8, Color.Black, selected ? 4 : 3, 24);
                    if (selected && !readOnly)
                        game.DrawCircle(convertToScreenSpace ? game.ConvertToScreenSpace(node.Position) : node.Position, 10, color, 3, 12);
                    else
                        game.DrawCircle(convertToScreenSpace ? game.ConvertToScreenSpace(node.Position) : node.Position, 8, color, 2, 24);
                    if (state == States.Selecting && !readOnly)
                    {
                        Vector2 middle = (node.Position + nextNode.Position) / 2;
                        if (convertToScreenSpace)
                            middle = game.ConvertToScreenSpace(middle);
                        float dist = Vector2.Distance(BaseGame.mouseInput.MousePosition.Location.ToVector2(), middle);
                        // The midpoint marker appears within 128 pixels of the cursor. Its radius
                        // is 8 within 8 pixels and otherwise shrinks from 7 toward 0, and it fades
                        // from white to transparent as the cursor moves away.
                        if (dist < 128)
                            game.DrawCircle(middle, dist < 8 ? 8 : MathHelper.Lerp(7, 0, dist / 128), Microsoft.Xna.Framework.Color.Lerp(Microsoft.Xna.Framework.Color.White, Microsoft.Xna.Framework.Color.Transparent, (dist - 8) / 128), 2, 24);
                    }
                    // The speed label is placed by subtracting the camera window origin and
                    // scaling by zoom, whatever convertToScreenSpace says.
                    Renderer.StaticSpriteBatch.DrawString(GlobalFonts.CleanPixelFontNativeBold, Nodes[i].Speed.ToString(), (node.Position + new Vector2(16, -16) - BaseGame.CameraWindowRect.Location.ToVector2()) * BaseGame.camera.Zoom, Color.White);
                }
        }

        /// <summary>
        /// Builds a strip between each node's left and right wide positions: two triangles per
        /// segment between consecutive nodes, with no closing segment.
        /// </summary>
        public void PolyDrawWaterFlow()
        {
            if (verts == null || verts.Length != Nodes.Count * 6)
            {
                verts = new VertexPositionColor[Nodes.Count * 6];
                inds = new short[verts.Length];
                if (basicEffect == null)
                    basicEffect = new BasicEffect(Renderer.StaticGraphicsDevice);
            }
            short ind = 0;

            for (int i = 0; i < (Nodes.Count - 1); i++)
            {
                Microsoft.Xna.Framework.Color drawColor = Microsoft.Xna.Framework.Color.Red;
                verts[ind + 0] = new VertexPositionColor(new Microsoft.Xna.Framework.Vector3(Nodes[i].WidePosition(false), 0), drawColor);
                verts[ind + 1] = new VertexPositionColor(new Microsoft.Xna.Framework.Vector3(Nodes[i].WidePosition(true), 0), drawColor);
                verts[ind + 2] = new VertexPositionColor(new Microsoft.Xna.Framework.Vector3(Nodes[i + 1].WidePosition(false), 0), drawColor);

                verts[ind + 3] = new VertexPositionColor(new Microsoft.Xna.Framework.Vector3(Nodes[i + 1].WidePosition(false), 0), drawColor);
                verts[ind + 4] = new VertexPositionColor(new Microsoft.Xna.Framework.Vector3(Nodes[i + 1].WidePosition(true), 0), drawColor);
                verts[ind + 5] = new VertexPositionColor(new Microsoft.Xna.Framework.Vector3(Nodes[i].WidePosition(true), 0), drawColor);
                ind += 6;
            }

            short i1 = (short)0;
            // Indexes are simply 0, 1, 2 and so on, because every triangle already has its own
            // three vertices.
            for (int i = 0; i < inds.Length; i += 3)
            {
                inds[i + 0] = (short)(i1 + 0);
                inds[i + 1] = (short)(i1 + 1);
                inds[i + 2] = (short)(i1 + 2);
                i1 += 3;
            }
            RasterizerState rasterizerState = Renderer.StaticGraphicsDevice.RasterizerState;
            // Culling is turned off so triangle winding does not matter; the previous rasterizer
            // state is restored after drawing.
            Renderer.StaticGraphicsDevice.RasterizerState = Renderer.NoCullState;

            var worldMatrix = Matrix.CreateTranslation(0, 0, 0);
            var midpoint = BaseGame.camera.MidPoint;
            // The camera looks from z -1 at the camera midpoint and is rotated half a turn about
            // Z. The orthographic projection spans the render size, so world units map to render
            // pixels around the midpoint.
            var viewMatrix = Matrix.CreateLookAt(new Vector3(midpoint, -1), new Vector3(midpoint, 0), new Vector3(0, 1, 0));
            viewMatrix = viewMatrix * Matrix.CreateRotationZ((float)(Math.PI));
            var projectionMatrix = Matrix.CreateOrthographic(Renderer.RenderSize.X, Renderer.RenderSize.Y, 0.01f, 10f);

            basicEffect.World = worldMatrix;
            basicEffect.View = viewMatrix;
            basicEffect.Projection = projectionMatrix;
            basicEffect.VertexColorEnabled = true;
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Renderer.StaticGraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, verts, 0, verts.Length, inds, 0, inds.Length / 3);
            }
            Renderer.StaticGraphicsDevice.RasterizerState = rasterizerState;
        }

        /// <summary>
        /// Fills the shape as a triangle fan from node 0. With five nodes the indexes are (0,1,2),
        /// (0,2,3) and (0,3,4). The fan covers the shape exactly when every node can be seen from
        /// node 0, as in convex shapes.
        /// </summary>
        public void PolyDraw()
        {
            if (verts == null || verts.Length != Nodes.Count)
            {
                verts = new VertexPositionColor[Nodes.Count];
                inds = new short[(Nodes.Count - 2) * 3];
                if (basicEffect == null)
                    basicEffect = new BasicEffect(Renderer.StaticGraphicsDevice);
            }
            for (int i = 0; i < Nodes.Count; i++)
            {
                verts[i].Position = new Vector3(Nodes[i].Position, 0);
                verts[i].Color = PolyColor;
            }
            short ind = 0;
            for (int i = 0; i < inds.Length; i += 3)
            {
                inds[i] = (short)(0);
                inds[i + 1] = (short)(ind + 1);
                inds[i + 2] = (short)(ind + 2);
                ind++;
            }
            RasterizerState rasterizerState = Renderer.StaticGraphicsDevice.RasterizerState;
            Renderer.StaticGraphicsDevice.RasterizerState = Renderer.NoCullState;

            var worldMatrix = Matrix.CreateTranslation(0, 0, 0);
            var midpoint = BaseGame.camera.MidPoint;
            var viewMatrix = Matrix.CreateLookAt(new Vector3(midpoint, -1), new Vector3(midpoint, 0), new Vector3(0, 1, 0));
            viewMatrix = viewMatrix * Matrix.CreateRotationZ((float)(Math.PI));
            var projectionMatrix = Matrix.CreateOrthographic(Renderer.RenderSize.X, Renderer.RenderSize.Y, 0.01f, 10f);

            basicEffect.World = worldMatrix;
            basicEffect.View = viewMatrix;
            basicEffect.Projection = projectionMatrix;
            basicEffect.VertexColorEnabled = true;
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Renderer.StaticGraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, verts, 0, verts.Length, inds, 0, inds.Length / 3);
            }
            Renderer.StaticGraphicsDevice.RasterizerState = rasterizerState;
        }

        /// <summary>
        /// Uses the cached bounding box, so it is only as current as the last SetMaxLimitNodes
        /// call.
        /// </summary>
        public bool IsOnCamera(Rectangle camera)
        {
            return Bounds.Intersects(camera);
        }

        private static bool NodeOffScreen(Node node, ref BaseGame game)
        {
            return !game.IsOnScreen(node.Position, 16, 16);
        }

        /// <summary>
        /// Samples points in steps of 0.1 from the start to about the end. The segment is kept as
        /// soon as any sample is on screen.
        /// </summary>
        private static bool NodeLineOffScreen(Node node, Node nextNode, ref BaseGame game)
        {
            for (float i = 0; i < 1.1f; i += 0.1f)
                if (game.IsOnScreen(Vector2.Lerp(node.Position, nextNode.Position, i), 16, 16))
                    return false;
            return true;
        }

        /// <summary>
        /// Holds one vertex: a position, a width and speed for the widened strip, and the normals
        /// and angle that UpdateOuters derives from its neighbours.
        /// </summary>
        public class Node
        {
            /// <summary>
            /// Defaults used for new nodes and for data saved without widths and speeds.
            /// </summary>
            public const float DefaultWidth = 32, DefaultSpeed = 0.25f;
            public Vector2 Position;
            private Vector2 normal;
            private Vector2 edgeNormal;
            [XmlIgnore]
            public float Angle { get; private set; }
            [XmlIgnore]
            public float Width { get; private set; }
            [XmlIgnore]
            public float Speed { get; private set; }

            /// <summary>
            /// Leaves Width and Speed at 0.
            /// </summary>
            public Node()
            {
            }

            public Node(float x, float y, float width = Node.DefaultWidth, float speed = Node.DefaultSpeed)
            {
                Position = new Vector2(x, y);
                normal = Vector2.Zero;
                Width = width;
                Speed = speed;
            }

            public Node(Node existing)
            {
                Position = existing.Position;
                normal = existing.normal;
                edgeNormal = existing.edgeNormal;
                Angle = existing.Angle;
                Width = existing.Width;
                Speed = existing.Speed;
            }

            /// <summary>
            /// Offsets the node by half its width at right angles to Angle: +90° for the right side
            /// and -90° for the left. A width of 32 puts each side 16 units from the center.
            /// </summary>
            public Vector2 WidePosition(bool right)
            {
                float theta = Angle + (right ? (float)(Math.PI / 2) : (float)(-Math.PI / 2));
                return Position + VectorMath.Move(theta, Width / 2);
            }

            public void UpdateEdgeNormals(int id, bool open, List<Node> nodes)
            {
                // The last node uses node 0 as its next node when the shape is closed, and itself
                // when it is open.
                Node next = nodes[id < nodes.Count - 1 ? id + 1 : open ? nodes.Count - 1 : 0];
                edgeNormal = Position - next.Position;
                // The vector from the next node to this one is turned a quarter turn about Z,
                // making it perpendicular to that edge before normalizing.
                edgeNormal = Vector2.Transform(edgeNormal, Matrix.CreateRotationZ((float)(Math.PI / 2)));
                edgeNormal.Normalize();
            }

            public void UpdateNormals(int id, bool open, List<Node> nodes)
            {
                //prev and next nodes from this one, with ends of poly contraints
                Node prev = nodes[id > 0 ? id - 1 : open ? 0 : nodes.Count - 1];
                Node next = nodes[id < nodes.Count - 1 ? id + 1 : open ? nodes.Count - 1 : 0];
                // Adding this node's edge normal to the previous one's gives a direction between
                // the two edges, used by ExpandedPosition. Angle follows the line from the
                // previous node to the next one, and open ends use themselves in place of the
                // missing neighbour.
                normal = edgeNormal + prev.edgeNormal;
                normal.Normalize();
                Angle = VectorMath.AngleBetween(prev.Position, next.Position);
            }

            public void ChangeWidth(float amount)
            {
                // Width is kept between 1 and 1024 after each change.
                Width += amount;
                Width = MathHelper.Clamp(Width, 1, 1024);
            }

            public void ChangeSpeed(float amount)
            {
                Speed += amount;
                // Speed stays between 0 and 1 and is rounded to two decimals, so repeated 0.05
                // steps do not build up float drift.
                Speed = MathHelper.Clamp(Speed, 0, 1);
                Speed = (float)Math.Round(Speed, 2);
            }

            /// <summary>
            /// Moves the node outward, or inward for a negative distance, along its vertex normal.
            /// </summary>
            public Vector2 ExpandedPosition(float distance)
            {
                return this.Position + this.normal * distance;
            }
        }

        /// <summary>
        /// None ignores input, Selecting does hover and click tests, and Grabbed drags the selected
        /// node until the left button is released.
        /// </summary>
        private enum States
        {
            None,
            Selecting,
            Grabbed
        }
    }
}
