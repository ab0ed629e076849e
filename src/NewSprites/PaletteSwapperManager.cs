/*
 * Loads palette-swap images into named SwapData and renders 256x256 lookup textures for chosen
 * palette rows. Load must run first, after the graphics device exists, because SwapData reads its
 * image through Renderer.StaticGraphicsDevice. GetLUT keeps a small pool of render targets keyed
 * by swap name and row ids. On a miss it reuses the least recently used target that has been idle
 * for more than five frames, or else adds a new one. Each swap image holds collections laid side
 * by side: the top row of a collection holds its original colours and each row below holds one
 * replacement palette.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MonoProtoFramework.NewSprites
{
	public static class PaletteSwapperManager {
		private static Dictionary<string, SwapData> swapDatas;
		private static List<LUT> luts;

		/// <summary>
		/// Files with the same name in a later folder replace earlier entries, because the
		/// dictionary is written by key.
		/// </summary>
		public static void Load() {
			swapDatas = new Dictionary<string, SwapData>();
			DirectoryInfo directoryInfo = new DirectoryInfo("Graphics/Customisation");
			foreach (FileInfo file in directoryInfo.GetFiles("*.png"))
			{
				string swapDataName = file.Name.Replace(".png", "");
				swapDatas[swapDataName] = new SwapData(swapDataName, file.DirectoryName);
			}
			DirectoryInfo directoryInfo2 = new DirectoryInfo("Graphics/Customisation/NPCs");
			foreach (FileInfo file in directoryInfo2.GetFiles("*.png"))
			{
				string swapDataName = file.Name.Replace(".png", "");
				swapDatas[swapDataName] = new SwapData(swapDataName, file.DirectoryName);
			}
			DirectoryInfo directoryInfo3 = new DirectoryInfo("Graphics/Customisation/Monsters");
			foreach (FileInfo file in directoryInfo3.GetFiles("*.png"))
			{
				string swapDataName = file.Name.Replace(".png", "");
				swapDatas[swapDataName] = new SwapData(swapDataName, file.DirectoryName);
			}

			// Only the starting capacity; the pool grows in GetLUT when every target was used
			// within the last five frames.
			luts = new List<LUT>(16);
		}

		public static bool DoesPaletteSwapExist(string swapDataName) {
			return swapDatas.ContainsKey(swapDataName);
		}

		#region Getting info from SwapData
		public static int GetCollectionId(string swapDataName, string collectionName) {
			return swapDatas[swapDataName].GetCollectionId(collectionName);
		}
		public static int GetCollectionCount(string swapDataName) {
			return swapDatas[swapDataName].CollectionCount;
		}
		public static int GetCollectionRowsLength(string swapDataName, int collectionId) {
			return swapDatas[swapDataName].GetCollectionRowsLength(collectionId);
		}
		public static int GetCollectionRowsLength(string swapDataName, string collectionName) {
			return swapDatas[swapDataName].GetCollectionRowsLength(collectionName);
		}
		#endregion

		/// <summary>
		/// Match test and reuse choice share one pass. A target counts as idle when FrameLastUsed
		/// &lt; Frames - 5: at frame 100, one last used at 94 can be reused but one used at 95
		/// cannot. Once an idle target is found, any older one replaces it, so the oldest target is
		/// picked.
		/// </summary>
		public static Texture2D GetLUT(string swapDataName, int[] rowIds) {
			LUT choice = null;
			foreach (LUT lut in luts) {
				if (lut.Matches(swapDataName, rowIds)) {
					lut.FrameLastUsed = Renderer.Frames;
					return lut.LUTTexture;
				} else if (choice == null && lut.FrameLastUsed < Renderer.Frames - 5)
					choice = lut;
				else if (choice != null && lut.FrameLastUsed < choice.FrameLastUsed)
					choice = lut;
			}

			if (choice == null) {
				luts.Add(new LUT());
				choice = luts.Last();
			}
			choice.FrameLastUsed = Renderer.Frames;

			// A new target gets its SwapData here, before any later Matches call reads it.
			choice.SetLUTData(swapDatas[swapDataName], rowIds);
			return choice.LUTTexture;
		}

		private class LUT {
			public SwapData SwapData { get; private set; }
			private List<int> rowIds;
			public RenderTarget2D LUTTexture { get; private set; }
			public int FrameLastUsed { get; set; }

			public LUT() {
				rowIds = new List<int>();
			}

			/// <summary>
			/// Compares element by element in order, so the same row ids in a different order do
			/// not match.
			/// </summary>
			public bool Matches(string swapDataName, int[] rowIds) {
				if (SwapData.Name != swapDataName) return false;
				if (rowIds.Length != this.rowIds.Count) return false;
				for (int i = 0; i < rowIds.Length; i++)
					if (rowIds[i] != this.rowIds[i]) return false;
				return true;
			}

			public void SetLUTData(SwapData swapData, int[] rowIds) {
				// The render target is created once and then redrawn for each new key.
				if (LUTTexture == null) {
					LUTTexture = new RenderTarget2D(Renderer.StaticGraphicsDevice, 256, 256, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, DepthFormat.None);
				}
				this.SwapData = swapData;
				this.rowIds.Clear();
				// Copies the ids, so later changes to the caller's array do not change this
				// target's key.
				foreach (int id in rowIds)
					this.rowIds.Add(id);
				FrameLastUsed = Renderer.Frames;

				this.SwapData.RenderLUT(this, this.rowIds);
			}
		}

		private class SwapData {
			#region Getting Collection info
			public int GetCollectionId(string collectionName) {
				for (int i = 0; i < collections.Count; i++)
					if (collections[i].Name == collectionName)
						return i;
				
				throw new Exception("Collection name doesn't exist");
			}
			public int GetCollectionRowsLength(int collectionId) {
				return collections[collectionId].Rows;
			}
			public int GetCollectionRowsLength(string collectionName) {
				for (int i = 0; i < collections.Count; i++)
					if (collections[i].Name == collectionName)
						return collections[i].Rows;

				throw new Exception("Collection name doesn't exist");
			}
			#endregion
			public string Name { get; private set; }
			private List<Collection> collections;
			public int CollectionCount { get {  return collections.Count; } }
			public SwapData(string name, string path) {
				Name = name;
				collections = new List<Collection>();

				// Both the image and the optional name file are found by the swap name inside the
				// folder it was loaded from.
				FileStream fstream = File.OpenRead(UtilityFunctions.PlatformPath(path + "\\" + name + ".png"));
				var texture = Texture2D.FromStream(Renderer.StaticGraphicsDevice, fstream);
				fstream.Close();

				Color[] colorData = new Color[texture.Width * texture.Height];
				texture.GetData(colorData);

				bool IsInCollection = false;
				// Only the top pixel row is scanned: each run of non-transparent pixels begins one
				// collection. With alpha pattern 0,1,1,0,1 the collections start at x = 1 and x =
				// 4.
				for (int i = 0; i < texture.Width; i++) {
					if (!IsInCollection && colorData[i].A > 0) {
						collections.Add(new Collection(i, colorData, texture.Width, texture.Height));
						IsInCollection = true;
					}
					if (IsInCollection && colorData[i].A == 0) IsInCollection = false;
				}

				string txtFile = UtilityFunctions.PlatformPath(path + "\\" + name + ".txt");
				if (File.Exists(txtFile)) {
					string content = File.ReadAllText(txtFile);
					string[] contents = content.Split(',');

					int index = 0;
					foreach (string s in contents) {
						// Names from the comma-separated file go to the collections from left to
						// right.
						collections[index].SetName(s);
						index++;
					}
				} else {
					// Without a name file each collection is named by its index, such as "0" and
					// "1".
					for (int i = 0; i < collections.Count; i++)
						collections[i].SetName("" + i);
				}
			}

			private static List<int> rowIds_temp = new List<int>();
			public void RenderLUT(LUT LUT, List<int> rows) {
				// A mismatch only shows a banner; drawing still goes on.
				if (rows.Count != collections.Count) BaseGame.AddBanner("Number of Row IDs should be equal to the number of Collections", Color.Red);
				
				SpriteFrame frame = SpriteSheets.GetSpriteFrame("Pixel", "Pixel", false);

				// Clearing to transparent means every original colour that is not drawn stays at
				// alpha 0 in the lookup.
				Renderer.SetRenderTargetAndStoreCurrent(LUT.LUTTexture);
				Renderer.StaticGraphicsDevice.Clear(Color.Transparent);

				SpriteBatch batch = Renderer.StaticSpriteBatch;
				batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);

				for (int pass = 0; pass < 2; pass++) {
					//0 = In Game Colors, 1 = Finished Colors
					for (int row = 0; row < rows.Count; row++) {
						int rowId = rows[row];
						// Row 0 is the original palette, so a collection set to 0 draws nothing
						// and its colours stay unmapped.
						if (rowId > 0) {
							for (int c = 0; c < collections[row].Columns; c++) {
								Color origin = collections[row].GetColor(0, c);
								// GetColor wraps the row, so with 4 rows a rowId of 5 uses row 1.
								Color destination = collections[row].GetColor(rowId, c);
								// Each original colour maps to one texel: blue picks one of 64
								// 32x32 tiles (8 across), red and green divided by 8 pick the
								// texel inside it. For origin (16, 40, 9): tile (2*32, 0) plus (2,
								// 5) gives (66, 5).
								Vector2 texelOffset = new Vector2(origin.R / 8f, origin.G / 8f);
								Vector2 tileOrigin = new Vector2(((origin.B / 4) % 8) * 32, ((int)Math.Floor(origin.B / 32f)) * 32);
								if (pass == 0) { }
								else frame.Draw(texelOffset + tileOrigin, destination, 0, null, SpriteEffects.None, true);
							}
						}
					}
				}

				batch.End();
				Renderer.RestorePreviousRenderTarget();
			}
			private class Collection {
				public string Name { get; private set; }
				public int Rows { get; private set; }
				public int Columns { get; private set; }
				public Color[][] colors;
				/// <summary>
				/// Size is measured from the collection's top-left pixel: columns run right until
				/// the first transparent pixel, and rows run down until the first transparent
				/// pixel.
				/// </summary>
				public Collection(int startX, Color[] colorData, int textureWidth, int textureHeight) {
					Rows = 0;
					Columns = 0;
					Name = "";
					for (int x = startX; x < textureWidth; x++) {
						if (colorData[x].A == 0 || x == textureWidth - 1) {
							// If no transparent pixel is found, the loop stops at the last column,
							// which is not counted: width 10 and startX 6 give 3 columns.
							Columns = x - startX;
							break;
						}
					}

					for (int y = 0; y < textureWidth * textureHeight; y += textureWidth) {
						if (colorData[startX + y].A == 0 || !(startX + y < textureWidth * textureHeight - 1)) {
							// A transparent pixel at the fifth pixel row down (y = 4 * width)
							// gives Rows = 4.
							Rows = y / textureWidth;
							break;
						}
					}

					// A run that reaches the bottom without a transparent pixel leaves Rows at 0,
					// so it takes the full image height.
					if (Rows == 0) Rows = textureHeight;

					colors = new Color[Rows][];
					for (int y = 0; y < Rows; y++) {
						colors[y] = new Color[Columns];
						for (int x = 0; x < Columns; x++) {
							colors[y][x] = colorData[startX + x + y * textureWidth];
						}
					}
				}
				public void SetName(string name) {
					Name = name;
				}
				public Color GetColor(int row, int column) {
					// Both indices wrap by modulo, so out-of-range rows and columns pick a colour
					// instead of throwing.
					int r = row % colors.Length;
					int c = column % colors[r].Length;
					return colors[r][c];
				}
			}
		}
	}
}
