/*
 * Keeps one chosen row per collection of a named palette swap, where row 0 leaves that
 * collection's original colours, and gets the matching lookup texture from PaletteSwapperManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.NewSprites
{
	public class PaletteSwapInstance {
		private string name;
		/// <summary>
		/// Sized to the swap's collection count and zero-filled, so a new instance starts inactive.
		/// </summary>
		private int[] rows;

		public Texture2D Texture {
			get {
				// Resolved on every read; the manager reuses a cached texture when this name and
				// row set were rendered before.
				return PaletteSwapperManager.GetLUT(name, rows);
			}
		}

		public bool Active {
			get {
				foreach (int i in rows) {
					if (i != 0) return true;
				}
				return false;
			}
		}

		public PaletteSwapInstance(string paletteSwapName) {
			name = paletteSwapName;
			rows = new int[PaletteSwapperManager.GetCollectionCount(name)];
		}

		/// <summary>
		/// Each setter returns this, so calls can be chained.
		/// </summary>
		public PaletteSwapInstance Set(string columnName, int value) {
			rows[PaletteSwapperManager.GetCollectionId(name, columnName)] = value;
			return this;
		}
		public PaletteSwapInstance Set(int columnId, int value) {
			rows[columnId] = value;
			return this;
		}

		public int Get(string columnName) {
			return rows[PaletteSwapperManager.GetCollectionId(name, columnName)];
		}

		public int GetCollectionRowsLength(int columnId) {
			return PaletteSwapperManager.GetCollectionRowsLength(name, columnId);
		}
		public int GetCollectionRowsLength(string columnName) {
			return PaletteSwapperManager.GetCollectionRowsLength(name, columnName);
		}
	}
}
