/*
 * Collects debug line segments in two static vertex buffers and draws them as line lists. Update
 * empties the per-frame buffer, so callers add those lines between Update and Draw each frame. The
 * permanent buffer keeps its lines until ClearPermanentPoints. Init must run once before Draw,
 * because both buffers are drawn through one index array that Init fills with 0, 1, 2 and so on;
 * left at zeros, every line would collapse onto the first vertex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework
{
    public static class Debug3DLines
    {
        /// <summary>
        /// Each line takes two consecutive entries, so a buffer holds at most 50,000 lines.
        /// </summary>
        static VertexPositionColor[] pointList = new VertexPositionColor[MAXLINECOUNT];
        /// <summary>
        /// Identity indices shared by both buffers: vertex n is drawn as index n.
        /// </summary>
        static int[] lineListIndices = new int[MAXLINECOUNT];
        static int currentframepoints;
        static VertexPositionColor[] permanentpointList = new VertexPositionColor[MAXLINECOUNT];
        static int permanentlinepoints;
        /// <summary>
        /// Read at each AddNewLine call, so a change affects only lines added afterwards. The axes
        /// and the permanent lines ignore it.
        /// </summary>
        public static Color LineColor = Color.White;
        const int MAXLINECOUNT = 100000;

        public static void Init()
        {
            for (int i = 0; i < lineListIndices.Length; i++)
            {
                lineListIndices[i] = i;
            }
        }

        public static void Update()
        {
            currentframepoints = 0;
        }

        public static void Draw(GraphicsDevice gd)
        {
            if (currentframepoints != 0)
            {
                // The primitive count is half the vertex count, pairing entries 0 and 1, 2 and 3,
                // and so on.
                gd.DrawUserIndexedPrimitives(
                 PrimitiveType.LineList, pointList, 0, MAXLINECOUNT, lineListIndices, 0, currentframepoints/2);
            }
            if (permanentlinepoints != 0)
            {
                gd.DrawUserIndexedPrimitives(
                 PrimitiveType.LineList, permanentpointList, 0, MAXLINECOUNT, lineListIndices, 0, permanentlinepoints / 2);
            }
        }
        public static void AddNewLine(Vector3 start, Vector3 end)
        {
            // Every add writes whole pairs, so the count stays even, and with an even buffer
            // length this check leaves room for both writes. When the buffer is full, the line is
            // dropped without notice.
            if (currentframepoints >= pointList.Length)
                return;
            pointList[currentframepoints].Position = start;
            pointList[currentframepoints].Color = LineColor;

            currentframepoints++;

            pointList[currentframepoints].Position = end;
            pointList[currentframepoints].Color = LineColor;

            currentframepoints++;
        }
        public static void AddNewLine(Vector3 start, Vector3 end, Matrix adjustmentmatrix)
        {
            if (currentframepoints >= pointList.Length)
                return;
            // Both ends go through the same matrix, which is how the rotated box turns its edges.
            pointList[currentframepoints].Position = Vector3.Transform(start, adjustmentmatrix);
            pointList[currentframepoints].Color = LineColor;

            currentframepoints++;

            pointList[currentframepoints].Position = Vector3.Transform(end, adjustmentmatrix);
            pointList[currentframepoints].Color = LineColor;

            currentframepoints++;
        }
        /// <summary>
        /// Draws the twelve edges of an axis-aligned box from bottomleftcorner to bottomleftcorner
        /// + (x, y, z), using 24 vertices. If the buffer fills partway through, only some edges
        /// appear.
        /// </summary>
        public static void AddNewBox(Vector3 bottomleftcorner, float x, float y, float z)
        {
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, y, 0));
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, 0, z));
            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(0, y, z));
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(0, 0, z));
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(x, 0, 0));
            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(x, y, 0));
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(x, y, z));

            AddNewLine(bottomleftcorner + new Vector3(0, 0, z), bottomleftcorner + new Vector3(x, 0, z));

            AddNewLine(bottomleftcorner + new Vector3(x, 0, 0), bottomleftcorner + new Vector3(x, 0, z));
            AddNewLine(bottomleftcorner + new Vector3(x, y, 0), bottomleftcorner + new Vector3(x, 0, 0));
            AddNewLine(bottomleftcorner + new Vector3(x, y, z), bottomleftcorner + new Vector3(x, y, 0));
            AddNewLine(bottomleftcorner + new Vector3(x, 0, z), bottomleftcorner + new Vector3(x, y, z));
        }
        public static void AddNewBox(Vector3 bottomleftcorner, float x, float y, float z, float yrotation)
        {
            // The centre is measured from the corner, so the box turns about its own middle.
            Vector3 centre = new Vector3(x / 2, y / 2, z / 2);
            Matrix rotationMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(-yrotation));

            Matrix translationMatrix1 = Matrix.CreateTranslation(-(bottomleftcorner + centre));
            Matrix translationMatrix2 = Matrix.CreateTranslation((bottomleftcorner + centre));
            // Moves the centre to the origin, rotates about Y, then moves it back; with row-vector
            // matrices this product applies left to right.
            Matrix transform = translationMatrix1 * rotationMatrix * translationMatrix2;

            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, y, 0), transform);
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(0, 0, z), transform);
            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(0, y, z), transform);
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(0, 0, z), transform);
            AddNewLine(bottomleftcorner, bottomleftcorner + new Vector3(x, 0, 0), transform);
            AddNewLine(bottomleftcorner + new Vector3(0, y, 0), bottomleftcorner + new Vector3(x, y, 0), transform);
            AddNewLine(bottomleftcorner + new Vector3(0, y, z), bottomleftcorner + new Vector3(x, y, z), transform);
            AddNewLine(bottomleftcorner + new Vector3(0, 0, z), bottomleftcorner + new Vector3(x, 0, z), transform);
            AddNewLine(bottomleftcorner + new Vector3(x, 0, 0), bottomleftcorner + new Vector3(x, 0, z), transform);
            AddNewLine(bottomleftcorner + new Vector3(x, y, 0), bottomleftcorner + new Vector3(x, 0, 0), transform);
            AddNewLine(bottomleftcorner + new Vector3(x, y, z), bottomleftcorner + new Vector3(x, y, 0), transform);
            AddNewLine(bottomleftcorner + new Vector3(x, 0, z), bottomleftcorner + new Vector3(x, y, z), transform);
        }
        public static void Add3DAxes(Vector3 startpoint, Vector3 xpos, Vector3 ypos, Vector3 zpos)
        {
            // Needs six free slots, but the check also skips when exactly six remain, for example
            // at a count of 99,994.
            if (currentframepoints + 6 >= pointList.Length)
                return;

            pointList[currentframepoints].Position = startpoint;
            // X is drawn green, Y blue and Z red. xpos, ypos and zpos are offsets from startpoint,
            // not end points.
            pointList[currentframepoints].Color = Color.Green;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint + xpos;
            pointList[currentframepoints].Color = Color.Green;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint;
            pointList[currentframepoints].Color = Color.Blue;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint + ypos;
            pointList[currentframepoints].Color = Color.Blue;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint;
            pointList[currentframepoints].Color = Color.Red;
            currentframepoints++;

            pointList[currentframepoints].Position = startpoint + zpos;
            pointList[currentframepoints].Color = Color.Red;
            currentframepoints++;
        }

        public static void ClearPermanentPoints()
        {
            // Only resets the count; old entries are overwritten by later adds.
            permanentlinepoints = 0;
        }
        public static void AddPermNewLine(Vector3 p1, Vector3 p2)
        {
            if (permanentlinepoints >= permanentpointList.Length)
                return;
            permanentpointList[permanentlinepoints].Position = p1;
            // Permanent lines are always white, whatever LineColor holds.
            permanentpointList[permanentlinepoints].Color = Color.White;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = p2;
            permanentpointList[permanentlinepoints].Color = Color.White;
            permanentlinepoints++;
        }
        public static void AddPerm3DAxes(Vector3 startpoint, Vector3 xpos, Vector3 ypos, Vector3 zpos)
        {
            // Same six-slot check and colours as Add3DAxes, but in the permanent buffer.
            if (permanentlinepoints + 6 >= permanentpointList.Length)
                return;

            permanentpointList[permanentlinepoints].Position = startpoint;
            permanentpointList[permanentlinepoints].Color = Color.Green;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint + xpos;
            permanentpointList[permanentlinepoints].Color = Color.Green;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint;
            permanentpointList[permanentlinepoints].Color = Color.Blue;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint + ypos;
            permanentpointList[permanentlinepoints].Color = Color.Blue;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint;
            permanentpointList[permanentlinepoints].Color = Color.Red;
            permanentlinepoints++;

            permanentpointList[permanentlinepoints].Position = startpoint + zpos;
            permanentpointList[permanentlinepoints].Color = Color.Red;
            permanentlinepoints++;
        }
    }
}
