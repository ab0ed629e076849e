/*
 * Draws a panel from nine source rectangles (four corners, four edges and a middle) placed around
 * the element's Offset, and lays out its children inside a padding. The mode chosen at
 * construction decides what Update does: AutoSize resizes the panel to fit its children, the
 * scrollable modes scroll the children vertically, and Normal only applies the padding.
 * SetDrawOffsets computes the nine destination rectangles, and PreScissorDraw pairs them with
 * Source by Parts index. Scrolling keeps a target offset and a current offset, both at or below
 * zero, and OffsetChildren is always the current offset plus Padding. InitAfterHierachyCreated has
 * to run so that draw offsets exist before the first draw and keyboard selection can scroll
 * children into view.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace MonoProtoFramework.NewUI
{
	public abstract class UINineSliceBase : UIElementBase, IUIScrollable
	{
		public const string SpriteGroup = "UI/NineSlice";
		/// <summary>
		/// Default pixels moved per mouse-wheel notch, which is also the grid that scrolling snaps
		/// to.
		/// </summary>
		public const int DefaultScrollNotchSize = 16;

		private UISprite pointerSprite;
		private UISprite decorationLeft;
		private UISprite decorationRight;
		int padding = 16;

		protected abstract string ImageName { get; }
		public int TypeId { get; protected set; } = -1;
		public abstract void SetType(int typeEnum);
		protected abstract void AddScrollBar();
		public ScrollBarBase ScrollBar { get; protected set; }

		public int ScrollNotchSize { get; set; } = DefaultScrollNotchSize;
		public bool SnapToNotches { get; set; } = true;

		public Point ContentSize { get; private set; }
		/// <summary>
		/// Undoes OffsetChildren = scroll + Padding. For example, a scroll of -48 with padding 16
		/// gives OffsetChildren.Y -32 and ScrollPosition.Y 48.
		/// </summary>
		public Vector2 ScrollPosition => -OffsetChildren.ToVector2() + new Vector2(Padding);
		public Point ViewPortSize => Offset.Size;

		/// <summary>
		/// Indexed by Parts. A negative width or height marks a slice to draw flipped, and its
		/// absolute size is used as the source size.
		/// </summary>
		protected Rectangle[] Source { get; set; }
		public int Margin { get; set; }
		public int WidthSubMargins => Offset.Width - Margin * 2;
		public int WidthSubPadding => Offset.Width - Padding * 2;
		public int HeightSubMargins => Offset.Height - Margin * 2;
		public int HeightSubPadding => Offset.Height - Padding * 2;
		public Modes Mode => mode;
		protected BorderLengthModes BorderLengthMode { get; set; }

		public bool NoPadding { get; set; }
		public int Padding { get => NoPadding ? 0 : padding; set => padding = value; }
		/// <summary>
		/// The width of the top-left source is used as the corner size for every slice, and it is 0
		/// while Source is null.
		/// </summary>
		int GridSize => Source == null ? 0 : Source[0].Width;
		int DoubleGridSize => GridSize * 2;

		/// <summary>
		/// Fills allParts by enum value, which depends on Parts having the values 0 to 8.
		/// </summary>
		static UINineSliceBase()
		{
			allParts = new Parts[9];
			foreach (int e in Enum.GetValues(typeof(Parts))) allParts[e] = (Parts)e;
		}

		public UINineSliceBase(UIElementBase parent, Rectangle rect, Modes mode = Modes.Normal, bool noPadding = false) : base(parent, rect, false)
		{
			this.mode = mode;
			NoPadding = noPadding;

			switch (mode)
			{
				case Modes.Scrollable:
				case Modes.ScrollableNoScrollBar:
					// Scrollable panels clip their children to the panel area.
					ScissorChildren = true;
					break;
			}
		}
		public UINineSliceBase(UIElementBase parent, Modes mode = Modes.Normal, bool noPadding = false) : base(parent, false)
		{
			this.mode = mode;
			NoPadding = noPadding;

			switch (mode)
			{
				case Modes.AutoSize:
					// Turns FitParentSize off so that UpdateAutoSize controls the size.
					FitParentSize = false;
					break;
				case Modes.Scrollable:
				case Modes.ScrollableNoScrollBar:
					ScissorChildren = true;
					break;
			}
		}

		public void SetPointer(MonoProtoFramework.NewSprites.SpriteFrame spriteFrame, Directions direction)
		{
			// The pointer is created once, hidden, and drawn explicitly at the end of
			// PreScissorDraw.
			if (pointerSprite == null) pointerSprite = new UISprite(this) { Visible = false }.Align(Aligns.TM) as UISprite;

			switch (direction)
			{
				case Directions.Up:
					// Places the pointer above the panel by the padding plus its own height,
					// overlapping the border by one pixel.
					pointerSprite.Offset.Location = new Point(0, -Padding - spriteFrame.SourceSize.Y + 1);
					pointerSprite.SetSprite(spriteFrame);
					pointerSprite.Align(Aligns.TM);
					break;
				case Directions.Down:
					pointerSprite.Offset.Location = new Point(0, spriteFrame.SourceSize.Y * 2);
					pointerSprite.SetSprite(spriteFrame);
					pointerSprite.Align(Aligns.BM);
					break;
				default:
					BaseGame.AddBanner("Left and right not implemented yet");
					break;
			}
		}

		public void SetDecoration(NewSprites.SpriteFrame spriteFrame)
		{
			if (decorationLeft == null)
			{
				// Created once as a pair at the two top corners, and the right one is flipped
				// horizontally so the same frame appears mirrored.
				decorationLeft = new UISprite(this, new Point(-15, -7)).Align(Aligns.TL) as UISprite;
				decorationRight = new UISprite(this, new Point(15, -7)) { SpriteEffect = SpriteEffects.FlipHorizontally }.Align(Aligns.TR) as UISprite;
			}

			decorationLeft.SetSprite(spriteFrame);
			decorationRight.SetSprite(spriteFrame);
		}

		public override void InitAfterHierachyCreated()
		{
			Root.SelectedNewElement += SelectedNewElement;

			// Builds the draw offsets (and the scroll bar in Scrollable mode) before positioning,
			// so the first draw has geometry.
			Update();
			UpdatePosition(true);
		}

		/// <summary>
		/// Adds to the target offset and clamps it. With snap, the current offset jumps to the
		/// target and the cursor moves by the real change so it stays over the same content.
		/// Without snap, UpdateScroll eases toward the target over later frames.
		/// </summary>
		public void Scroll(Vector2 amount, bool snap)
		{
			scrollableIdealOffsetChildren += amount;
			ClampOffset();

			if (snap)
			{
				Vector2 offset = scrollableVOffsetChildren;
				SetScroll(scrollableIdealOffsetChildren);
				Root.OffsetCursorForScrolling(scrollableVOffsetChildren - offset);
			}
		}

		public void SetScroll(Vector2 value, bool snap)
		{
			scrollableIdealOffsetChildren = value;
			ClampOffset();

			if (snap)
			{
				Vector2 offset = scrollableVOffsetChildren;
				SetScroll(scrollableIdealOffsetChildren);
				Root.OffsetCursorForScrolling(scrollableVOffsetChildren - offset);
			}
		}

		/// <summary>
		/// Offsets are relative to Position, and the edges stretch between GridSize corners. A
		/// margin pushes every slice outwards: with width 100, GridSize 8 and margin 4, TopLeft
		/// starts at -4, Top spans 4..96 and TopRight starts at 96.
		/// </summary>
		public void SetDrawOffsets(bool usingMargin)
		{
			if (drawOffsets == null) drawOffsets = new Rectangle[9];

			int margin = usingMargin ? Margin : 0;

			foreach (Parts part in allParts)
			{
				Rectangle offset = Rectangle.Empty;

				switch (part)
				{
					case Parts.TopLeft:
						offset = new Rectangle(-margin, -margin, GridSize, GridSize);
						break;
					case Parts.Top:
						offset = new Rectangle(GridSize - margin, -margin, Offset.Width - DoubleGridSize + margin * 2, GridSize);
						break;
					case Parts.TopRight:
						offset = new Rectangle(Offset.Width - GridSize + margin, -margin, GridSize, GridSize);
						break;
					case Parts.Left:
						offset = new Rectangle(-margin, GridSize - margin, GridSize, Offset.Height - DoubleGridSize + margin * 2);
						break;
					case Parts.Middle:
						offset = new Rectangle(GridSize - margin, GridSize - margin, Offset.Width - DoubleGridSize + margin * 2, Offset.Height - DoubleGridSize + margin * 2);
						break;
					case Parts.Right:
						offset = new Rectangle(Offset.Width - GridSize + margin, GridSize - margin, GridSize, Offset.Height - DoubleGridSize + margin * 2);
						break;
					case Parts.BottomLeft:
						offset = new Rectangle(-margin, Offset.Height - GridSize + margin, GridSize, GridSize);
						break;
					case Parts.Bottom:
						offset = new Rectangle(GridSize - margin, Offset.Height - GridSize + margin, Offset.Width - DoubleGridSize + margin * 2, GridSize);
						break;
					case Parts.BottomRight:
						offset = new Rectangle(Offset.Width - GridSize + margin, Offset.Height - GridSize + margin, GridSize, GridSize);
						break;
				}

				drawOffsets[(int)part] = offset;
			}
		}

		protected override void Update()
		{
			switch (mode)
			{
				case Modes.AutoSize:
					UpdateAutoSize();
					break;
				case Modes.Scrollable:
				case Modes.ScrollableNoScrollBar:
					// The scroll bar is added once, on the first Update in Scrollable mode.
					if (mode == Modes.Scrollable && !createdScrollBar)
					{
						AddScrollBar();
						createdScrollBar = true;
					}

					UpdateScroll();
					SetDrawOffsets(false);
					break;
				default:
					OffsetChildren = new Point(Padding);
					SetDrawOffsets(false);
					break;
			}
		}

		public void UpdateAutoSize()
		{
			// The starting value can never equal a real position, so the loop runs at least once.
			// It repeats because UpdatePosition can move Position, which changes the computed
			// size, and it stops once Position is stable or after 1000 passes.
			Point previousPosition = new Point(-int.MaxValue);
			int safety = 0;

			while (previousPosition != Position.Location && safety < 1000)
			{
				previousPosition = Position.Location;

				Point r = Point.Zero;
				LowestAndRightestChild(this, ref r);

				Rectangle previousOffset = Offset;

				// The width adds Padding on the right, while the height adds twice Margin instead.
				Offset.Width = (r.X - Position.X + Padding);
				Offset.Height = (r.Y - Position.Y + Margin * 2);

				OffsetChildren.X = Padding;
				OffsetChildren.Y = Padding;

				SetDrawOffsets(true);

				if (previousOffset != Offset) UpdatePosition(true);

				safety++;
			}
		}

		void UpdateScroll()
		{
			if (MouseOver(true))
			{
				var scrollStep = BaseGame.mouseInput.GetScrollWheelDifference();

				if (scrollStep != 0)
				{
					// The target is zero or less, so a positive wheel difference moves it toward
					// zero (the top).
					scrollableIdealOffsetChildren.Y += scrollStep * ScrollNotchSize;
				}
			}

			ClampOffset();

			if (SnapToNotches)
			{
				// Snapping is skipped while the scroll bar is grabbed or moved this frame, so
				// dragging stays smooth.
				if (ScrollBar == null || (ScrollBar.Grabbed == false && ScrollBar.ScrolledThisFrame == false))
				{
					// Float division and rounding: a target of -37 with notch 16 gives -2.31,
					// rounded to -2, then multiplied to -32.
					scrollableIdealOffsetChildren.Y = (int)Math.Round((double)(scrollableIdealOffsetChildren.Y / ScrollNotchSize));
					scrollableIdealOffsetChildren.Y *= ScrollNotchSize;
				}
			}

			// The current offset moves toward the target, and the result goes through SetScroll,
			// which applies it to OffsetChildren.
			SetScroll(UIManagerBase.Move(scrollableVOffsetChildren, scrollableIdealOffsetChildren, 1f));
		}

		void SetScroll(Vector2 value)
		{
			// Capping at zero keeps content from being scrolled past its top or left edge.
			scrollableVOffsetChildren.X = Math.Min(0, value.X);
			scrollableVOffsetChildren.Y = Math.Min(0, value.Y);

			OffsetChildren = scrollableVOffsetChildren.ToPoint() + new Point(Padding);
		}

		void ClampOffset()
		{
			Point r = Point.Zero;
			LowestAndRightestChild(this, ref r);
			// Removing the current OffsetChildren and Position makes r.Y the content height before
			// scrolling.
			r.Y -= OffsetChildren.Y;
			r.Y -= Position.Y;
			ContentSize = new Point(0, r.Y);

			// The target is limited to [view height - content height, 0]. For example, a view of
			// 100 with content 260 allows -160 to 0. When content is shorter than the view, Clamp
			// returns the positive lower bound, and Math.Min brings it back to 0.
			scrollableIdealOffsetChildren.Y = Math.Min(0, MathHelper.Clamp(scrollableIdealOffsetChildren.Y, -r.Y + Offset.Height, 0));
		}

		protected override void PreScissorDraw(BaseGame game, Color color)
		{
			if (Source == null) return;

			for (int i = 0; i < drawOffsets.Length; i++)
			{
				Repeats repeat = ShouldRepeat((Parts)i);

				if (repeat != Repeats.None)
				{
					Point scale = Point.Zero;
					int j, k;
					// Repeat tiles a slice across the inner span. The bound is 1 on an axis that
					// does not repeat, giving exactly one pass there. For an inner width of 84 and
					// a source width of 32, the tiles sit at 0, 32 and 64 with widths 32, 32 and
					// 20.
					for (k = 0; k < (repeat == Repeats.Y ? 1 : Offset.Width - GridSize * 2); k += Math.Abs(Source[i].Width))
					{
						if (repeat != Repeats.Y) scale.X = MathHelper.Clamp(Offset.Width - GridSize * 2 - k, 0, Source[i].Width);
						else scale.X = Source[i].Width;

						for (j = 0; j < (repeat == Repeats.X ? 1 : Offset.Height - GridSize * 2); j += Math.Abs(Source[i].Height))
						{
							if (repeat != Repeats.X) scale.Y = MathHelper.Clamp(Offset.Height - GridSize * 2 - j, 0, Source[i].Height);
							else scale.Y = Source[i].Height;

							NewSprites.SpriteSheets.DrawFrame(SpriteGroup, ImageName, new Rectangle((Position.Location + drawOffsets[i].Location + new Point(k, j)) * Scale, scale * Scale), color, 0, null,
								(Source[i].Width >= 0 || Source[i].Height >= 0) ? ((Source[i].Width < 0 ? SpriteEffects.FlipHorizontally : Source[i].Height < 0 ? SpriteEffects.FlipVertically : SpriteEffects.None)) : SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 
								true, new Rectangle(Source[i].Location.X, Source[i].Location.Y, Math.Abs(scale.X), Math.Abs(scale.Y)));
						}
					}
				}
				else
				{
					// In Stretch mode each slice is drawn scaled to fit its destination rectangle.
					NewSprites.SpriteSheets.DrawFrame(SpriteGroup, ImageName, new Rectangle((Position.Location + drawOffsets[i].Location) * Scale, drawOffsets[i].Size * Scale), color, 0, null,
						(Source[i].Width >= 0 || Source[i].Height >= 0) ? ((Source[i].Width < 0 ? SpriteEffects.FlipHorizontally : Source[i].Height < 0 ? SpriteEffects.FlipVertically : SpriteEffects.None)) : SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically,
						true, new Rectangle(Source[i].Location.X, Source[i].Location.Y, Math.Abs(Source[i].Width), Math.Abs(Source[i].Height)));
				}
			}

			pointerSprite?.Draw(game, this, color, DrawModes.Normal, true);
		}

		Repeats ShouldRepeat(Parts part)
		{
			// Only Repeat mode tiles slices, and corners are never tiled.
			if (BorderLengthMode != BorderLengthModes.Repeat) return Repeats.None;

			switch (part)
			{
				case Parts.Top:
				case Parts.Bottom:
					return Repeats.X;
				case Parts.Left:
				case Parts.Right:
					return Repeats.Y;
				case Parts.Middle:
					return Repeats.XY;
			}

			return Repeats.None;
		}

		void SelectedNewElement()
		{
			// Only navigation without the mouse scrolls a selected descendant into view.
			if (Manager.UsingMouse) return;
			if (Root?.SelectedElement?.IsChildOf(this) == true)
			{
				ScrollToChildElement(Root.SelectedElement);
			}
		}

		public void ScrollToChildElement(UIElementBase childElement, bool snap = false)
		{
			// The child's position inside the content, without the current scroll.
			Point localPos = childElement.Position.Location - Position.Location - OffsetChildren;
			Rectangle localRect = new Rectangle(localPos, childElement.Offset.Size);

			// If the child ends below the view, the target is set so its bottom sits 2 * Padding
			// above the view's bottom edge.
			if (localRect.Bottom + OffsetChildren.Y + Padding * 2 > Offset.Height)
				scrollableIdealOffsetChildren.Y = Offset.Height - localRect.Bottom - Padding * 2;


			// Checked second, so a child taller than the view ends up with its top aligned to the
			// top.
			if (localRect.Y + OffsetChildren.Y < 0) 
				scrollableIdealOffsetChildren.Y = -localRect.Y;

			if (snap) SetScroll(scrollableIdealOffsetChildren, true);
		}

		protected enum BorderLengthModes
		{
			Stretch,
			Repeat
		}
		public enum Modes
		{
			Normal,
			AutoSize,
			Scrollable,
			ScrollableNoScrollBar
		}

		protected enum Parts
		{
			TopLeft, Top, TopRight, Left, Middle, Right, BottomLeft, Bottom, BottomRight
		}
		static Parts[] allParts;

		/// <summary>
		/// Destination rectangles indexed by Parts. The array is null until SetDrawOffsets first
		/// runs.
		/// </summary>
		Rectangle[] drawOffsets;

		Modes mode;
		bool createdScrollBar = false;

		/// <summary>
		/// The offset currently applied to the children, which eases toward
		/// scrollableIdealOffsetChildren.
		/// </summary>
		Vector2 scrollableVOffsetChildren;
		/// <summary>
		/// The target scroll offset set by the wheel, Scroll, SetScroll and ScrollToChildElement.
		/// </summary>
		Vector2 scrollableIdealOffsetChildren;

		private enum Repeats { None, X, Y, XY }
	}
}
