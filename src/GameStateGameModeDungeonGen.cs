/*
 * Keeps a 320×256 grid of 0/1 cells that the number-pad keys and R rewrite, with one generator per
 * key: random walk, invert, clear, noise, scattered rooms, chained rooms, rooms joined by
 * corridors, a lattice of hollow outlines and a smoothing pass. Generators write basicmap directly
 * or through CreateRoom, CreateCorridor and CreateHollowedRoom, and the smoothing pass reads
 * neighbours through AreNearbyTilesDifferent. The grid persists between frames, and Draw paints
 * each cell holding 1 as a 4×4 purple square. Initialise must run before Update or Draw, since it
 * creates the grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;

namespace MonoProtoFramework
{
	class GameStateGameModeDungeonGen : GameStateBase
	{
		/// <summary>
		/// Basic map representation. Draw with a simple color for each type of value. 
		/// </summary>
		public int[,] basicmap;

		public override void Initialise(BaseGame game)
		{
			//make the map bigger than the screen size
			basicmap = new int[320, 256];
		}

		public override void Update(GameTime gameTime, BaseGame game)
		{

			if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
			{
				// Random.Next's bound is exclusive, so the start falls in columns 0–318 and rows
				// 0–254.
				int startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
				int starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));

				//random walk
				for (int quantity = 0; quantity < 3000; quantity++)
				{
					int direction = BaseGame.randgenerator.Next(4);

					int jump = BaseGame.randgenerator.Next(1, 10);

					while (jump > 0)
					{
						switch (direction)
						{
							//up
							case 0:

								starty--;
								break;
							//right
							case 1:

								startx++;
								break;
							//down
							case 2:

								starty++;
								break;
							//left
							case 3:

								startx--;
								break;
						}

						// A step that reaches the last column or goes below 0 re-rolls that
						// coordinate and abandons the rest of the run with that cell unpainted, so
						// the walk jumps elsewhere instead of writing outside the array.
						if (startx >= basicmap.GetUpperBound(0) || startx < 0)
						{
							startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
							break;
						}
						if (starty >= basicmap.GetUpperBound(1) || starty < 0)
						{
							starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
							break;
						}

						basicmap[startx, starty] = 1;
						jump--;
						quantity++;
					}
				}



				//invert
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad1))
			{
				for (int xcount = 0; xcount <= basicmap.GetUpperBound(0); xcount++)
				{

					for (int ycount = 0; ycount <= basicmap.GetUpperBound(1); ycount++)
					{

						if (basicmap[xcount, ycount] == 1)
							basicmap[xcount, ycount] = 0;
						else
							basicmap[xcount, ycount] = 1;
					}
				}

				//clear
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad0))
			{
				for (int xcount = 0; xcount <= basicmap.GetUpperBound(0); xcount++)
				{

					for (int ycount = 0; ycount <= basicmap.GetUpperBound(1); ycount++)
					{

						basicmap[xcount, ycount] = 0;
					}
				}

				//random

			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad3))
			{
				for (int xcount = 0; xcount <= basicmap.GetUpperBound(0); xcount++)
				{

					for (int ycount = 0; ycount <= basicmap.GetUpperBound(1); ycount++)
					{

						basicmap[xcount, ycount] = BaseGame.randgenerator.Next(2);
					}
				}

				//create entire map with random rectangles
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad4))
			{
				int startx = 0;
				int starty = 0;
				// Places 300 rooms of 8 to 15 cells a side at independent random corners;
				// CreateRoom clips any that run past the right or bottom edge.
				for (int quantity = 0; quantity < 300; quantity++)
				{

					int width = 8 + BaseGame.randgenerator.Next(8);
					int height = 8 + BaseGame.randgenerator.Next(8);
					startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
					starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));

					CreateRoom(startx, starty, width, height);

				}

				//random walker room craver
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad5))
			{
				int startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
				int starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));

				// Chains 300 rooms by moving the start by the current room's width or height in a
				// random direction. Right and down moves put the next room flush against the last;
				// up and left moves use the current room's size, not the next one's, so those
				// neighbours may overlap or leave a gap.
				for (int quantity = 0; quantity < 300; quantity++)
				{

					int width = 8 + BaseGame.randgenerator.Next(8);
					int height = 8 + BaseGame.randgenerator.Next(8);

					CreateRoom(startx, starty, width, height);

					int direction = BaseGame.randgenerator.Next(4);

					switch (direction)
					{
						//up
						case 0:

							starty -= height;
							break;
						//right
						case 1:

							startx += width;
							break;
						//down
						case 2:

							starty += height;
							break;
						//left
						case 3:

							startx -= width;
							break;
					}

					// Only the coordinate that left the map is re-rolled, so the chain jumps to a
					// random row or column and carries on with the start inside the map.
					if (startx >= basicmap.GetUpperBound(0) || startx < 0)
					{
						startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
					}
					if (starty >= basicmap.GetUpperBound(1) || starty < 0)
					{
						starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
					}
				}

				//Hallway craver
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad6))
			{
				int startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
				int starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
				// -1 means no direction yet. After the first room it holds the opposite of the
				// first direction (0↔2, 1↔3) and never changes, so later rooms never head that
				// way. Example: a first pick of 1 (right) stores 3, and every later 3 is redrawn.
				int lastdirection = -1;

				for (int quantity = 0; quantity < 30; quantity++)
				{

					int width = 8 + BaseGame.randgenerator.Next(8);
					int height = 8 + BaseGame.randgenerator.Next(8);

					CreateRoom(startx, starty, width, height);

					int direction = BaseGame.randgenerator.Next(4);

					if (lastdirection == -1)
					{
						if (direction > 1)
						{
							lastdirection = direction - 2;
						}
						else
						{
							lastdirection = direction + 2;
						}
					}
					else
					{
						while (direction == lastdirection)
						{
							direction = BaseGame.randgenerator.Next(4);
						}
					}

					int hallwayx = 0;
					int hallwayy = 0;
					int hallwaydistance = 1 + BaseGame.randgenerator.Next(4);

					switch (direction)
					{
						//up

						case 0:

							Console.WriteLine("Going UP");

							// Going up, the next room starts height + gap rows above, and the
							// corridor is lengthened by 8 to start 8 rows beyond the gap. Example:
							// gap 3 gives an 11-cell corridor from starty − 11 to starty − 1.
							hallwayy = starty - (hallwaydistance + 8);

							starty -= height + hallwaydistance;
							hallwaydistance += 8;
							// Next(width − 1) puts the corridor at an offset of 0 to width − 2
							// along the room.
							hallwayx = startx + BaseGame.randgenerator.Next(width - 1);
							break;

						//right
						case 1:
							Console.WriteLine("Going RIGHT");

							// Going right, the next room starts width + gap columns over, and the
							// corridor fills exactly the gap columns beside the room; going down
							// does the same with rows.
							startx += width + hallwaydistance;

							hallwayx = startx - hallwaydistance;
							hallwayy = starty + BaseGame.randgenerator.Next(height - 1);
							break;

						//down
						case 2:
							Console.WriteLine("Going DOWN");
							starty += (height + hallwaydistance);
							hallwayx = startx + BaseGame.randgenerator.Next(width - 1);
							hallwayy = starty - hallwaydistance;

							break;

						//left
						case 3:

							Console.WriteLine("Going LEFT");

							// Going left mirrors going up: the corridor covers the gap plus 8
							// columns and ends just left of the room.
							hallwayx = startx - (hallwaydistance + 8);
							startx -= width + hallwaydistance;
							hallwaydistance += 8;
							hallwayy = starty + BaseGame.randgenerator.Next(height - 1);

							break;
					}

					// The corridor is carved only when its start cell is inside the map. direction
					// % 2 makes a horizontal strip, with width = length and height 1, for right
					// and left, and a vertical strip for up and down.
					if (hallwayx >= 0 && hallwayx < basicmap.GetUpperBound(0) && hallwayy >= 0 && hallwayy < basicmap.GetUpperBound(1))
						CreateCorridor(hallwayx, hallwayy, direction % 2 == 1 ? hallwaydistance : 1, direction % 2 == 0 ? hallwaydistance : 1);


					// Unlike the other generators, leaving the map here returns from Update, so
					// this key press ends with fewer than 30 rooms.
					if (startx >= basicmap.GetUpperBound(0) || startx < 0)
					{
						startx = BaseGame.randgenerator.Next(basicmap.GetUpperBound(0));
						return;
					}
					if (starty >= basicmap.GetUpperBound(1) || starty < 0)
					{
						starty = BaseGame.randgenerator.Next(basicmap.GetUpperBound(1));
						return;
					}
				}

				//hollow room and overlap repeat
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.NumPad7))
			{
				// Tiles the map with rectangles 5 wide and 5 to 9 tall, column by column. The
				// loop's own increment plus the manual step moves j by 6 and i by height + 1, and
				// CreateHollowedRoom draws far edges at X + Width and Y + Height, so outlines sit
				// edge to edge. Example: (0, 0, 5, 7) outlines columns 0–5 and rows 0–7, and the
				// next rectangle starts at row 8.
				List<Rectangle> rooms = new List<Rectangle>();
				int lastposition = 5;
				int currentposition;
				for (int j = 0; j < basicmap.GetUpperBound(0); j++)
				{
					for (int i = 0; i < basicmap.GetUpperBound(1); i++)
					{
						currentposition = BaseGame.randgenerator.Next(5) + 5;
						rooms.Add(new Rectangle(j, i, lastposition, currentposition));
						i += currentposition;
					}
					j += lastposition;
				}

				foreach (Rectangle r in rooms)
				{
					CreateHollowedRoom(r);
				}

				//correct rooms
			}
			else if (BaseGame.WasKeyPressed_Old(Keys.R))
			{
				// Flips any cell with at least 5 of its 8 neighbours differing from it. Cells
				// change in place in scan order, so a flip is seen by neighbours checked later in
				// the same pass.
				for (int xcount = 0; xcount <= basicmap.GetUpperBound(0); xcount++)
				{

					for (int ycount = 0; ycount <= basicmap.GetUpperBound(1); ycount++)
					{

						if (AreNearbyTilesDifferent(xcount, ycount, basicmap[xcount, ycount], 5))
						{
							basicmap[xcount, ycount] = (basicmap[xcount, ycount] != 0) ? 0 : 1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws only an outline: the top and left edges span Width and Height cells from X and Y,
		/// while the bottom and right edges sit one past that area and are drawn only when they lie
		/// before the last row or column, leaving outlines open against the bottom and right
		/// borders.
		/// </summary>
		private void CreateHollowedRoom(Rectangle room)
		{
			for (int i = room.X; i <= basicmap.GetUpperBound(0) && i < room.X + room.Width; i++)
			{
				basicmap[i, room.Y] = 1;
				if (room.Y + room.Height < basicmap.GetUpperBound(1))
					basicmap[i, room.Y + room.Height] = 1;
			}
			for (int i = room.Y; i <= basicmap.GetUpperBound(1) && i < room.Y + room.Height; i++)
			{
				basicmap[room.X, i] = 1;
				if (room.X + room.Width < basicmap.GetUpperBound(0))
					basicmap[room.X + room.Width, i] = 1;
			}
		}


		/// <summary>
		/// Sets the width × height block at (startx, starty) to 1, stopping at the last column and
		/// row. Callers keep the start inside the map, because only the far side is clipped.
		/// </summary>
		private void CreateRoom(int startx, int starty, int width, int height)
		{
			for (int xcount = startx; xcount <= basicmap.GetUpperBound(0) && xcount < startx + width; xcount++)
			{
				for (int ycount = starty; ycount <= basicmap.GetUpperBound(1) && ycount < starty + height; ycount++)
				{
					basicmap[xcount, ycount] = 1;
				}
			}
		}

		private void CreateCorridor(int startx, int starty, int width, int height)
		{
			for (int xcount = startx; xcount <= basicmap.GetUpperBound(0) && xcount < startx + width; xcount++)
			{
				for (int ycount = starty; ycount <= basicmap.GetUpperBound(1) && ycount < starty + height; ycount++)
				{
					basicmap[xcount, ycount] = 1;
				}
			}
		}

		/// <summary>
		/// Counts how many neighbours of (startx, starty) hold a value other than tiletype and
		/// tests that count against quantity. Neighbours outside the map are skipped rather than
		/// counted, so edge cells compare at most 5 and corners 3. Example: a corner has at most 3
		/// differing neighbours, below 5, so R never flips it.
		/// </summary>
		private bool AreNearbyTilesDifferent(int startx, int starty, int tiletype, int quantity)
		{
			int tilescount = 0;

			if (startx > 0 && starty > 0 && basicmap[startx - 1, starty - 1] != tiletype)
				tilescount++;

			if (startx > 0 && basicmap[startx - 1, starty] != tiletype)
				tilescount++;
			if (startx > 0 && starty < basicmap.GetUpperBound(1) && basicmap[startx - 1, starty + 1] != tiletype)
				tilescount++;
			if (startx < basicmap.GetUpperBound(0) && starty > 0 && basicmap[startx + 1, starty - 1] != tiletype)
				tilescount++;
			if (startx < basicmap.GetUpperBound(0) && basicmap[startx + 1, starty] != tiletype)
				tilescount++;
			if (startx < basicmap.GetUpperBound(0) && starty < basicmap.GetUpperBound(1) && basicmap[startx + 1, starty + 1] != tiletype)
				tilescount++;
			if (starty > 0 && basicmap[startx, starty - 1] != tiletype)
				tilescount++;
			if (starty < basicmap.GetUpperBound(1) && basicmap[startx, starty + 1] != tiletype)
				tilescount++;

			return tilescount >= quantity;
		}

		public override void UpdateDebug(GameTime gameTime)
		{

		}

		public override void Draw(GameTime gameTime, BaseGame game)
		{
			// A single 4×4 destination is moved to (xcount × 4, ycount × 4) for each filled cell,
			// with a 1×1 source area of the quad texture stretched over it.
			Rectangle destination = new Rectangle(0, 0, 4, 4);

			Rectangle sourcerectangle = new Rectangle(0, 0, 1, 1);

			Rectangle destrectangle = new Rectangle(500, 500, 1, 1);

			for (int xcount = 0; xcount <= basicmap.GetUpperBound(0); xcount++)
			{

				for (int ycount = 0; ycount <= basicmap.GetUpperBound(1); ycount++)
				{
					if (basicmap[xcount, ycount] == 1)
					{
						destination.X = xcount * 4;
						destination.Y = ycount * 4;

						NewSprites.SpriteSheets.Draw(NewSprites.SpriteSheets.GetSpriteFrame(0, SpriteTypes.QUAD).Texture, destination, sourcerectangle, Color.Purple);
					}

				}
			}
		}

	}




}
