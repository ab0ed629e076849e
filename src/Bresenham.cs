/*
 * Rasterises the line between two grid points with Bresenham's algorithm, endpoints included, into
 * one shared static list that every call clears and refills, so callers must copy any points they
 * keep.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MonoProtoFramework
{
	public static class Bresenham
	{
		static List<Point> _sharedResultList = new List<Point>();

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SwapInts(ref int i, ref int t)
		{
			int temp = i;
			i = t;
			t = temp;
		}

		public static List<Point> GetLinePoints(Point start, Point end)
		{
			_sharedResultList.Clear();
			var steep = Math.Abs(end.Y - start.Y) > Math.Abs(end.X - start.X);

			if (steep)
			{
				SwapInts(ref start.X, ref start.Y);
				SwapInts(ref end.X, ref end.Y);
			}

			// Points come out in increasing x (or y for steep lines), which may run from end to
			// start.
			if (start.X > end.X)
			{
				SwapInts(ref start.X, ref end.X);
				SwapInts(ref start.Y, ref end.Y);
			}

			var dx = end.X - start.X;
			var dy = Math.Abs(end.Y - start.Y);

			// Starting err at dx/2 rounds y to the nearest row, e.g. (0,0)-(4,1) gives y =
			// 0,0,0,1,1.
			var err = dx / 2;

			var ystep = start.Y < end.Y ? 1 : -1;
			var y = start.Y;
			for (var x = start.X; x <= end.X; x++)
			{
				if (steep)
					_sharedResultList.Add(new Point(y, x));
				else
					_sharedResultList.Add(new Point(x, y));

				err -= dy;
				if (err < 0)
				{
					y += ystep;
					err += dx;
				}
			}

			return _sharedResultList;
		}
	}
}
