/*
 * An abstract scrollable grid of item slots with a cursor coordinate (column, row) in content
 * space, where index = row * columns + column. Directional actions and mouse hover move the
 * coordinate. idealScroll is the target first visible row, and RealScroll eases toward it each
 * Update, driving the child offset, the scroll data (ContentSize, ScrollPosition, ViewPortSize)
 * and slot drawing. Subclasses supply ItemCount and react through NewCoordinateSelected and
 * HideTooltips. They can also fill ColoredSlots and FlashSlots to tint or blink single slots in
 * DrawUnique.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework.NewUI
{
    public abstract class UIGridBase : UIElementBase, IUIScrollable
    {
        public Point ContentSize { get; private set; }
        public Vector2 ScrollPosition { get; private set; }
        public Point ViewPortSize { get; private set; }
        /// <summary>
        /// Converts a pixel amount to rows by dividing by item height and subtracts it: amount.Y =
        /// -64 with 32 px items moves the target down 2 rows. With snap, RealScroll jumps too
        /// instead of easing.
        /// </summary>
        public void Scroll(Vector2 amount, bool snap = false)
        {
            idealScroll -= amount / ItemSize.Y;
            if (snap)
                RealScroll -= amount / ItemSize.Y;
            ClampScrollValues();
        }
        /// <summary>
        /// Sets an absolute pixel scroll position, converted to rows the same way and then clamped.
        /// </summary>
        public void SetScroll(Vector2 value, bool snap = false)
        {
            idealScroll = value / ItemSize.Y;
            if (snap)
                RealScroll = value / ItemSize.Y;
            ClampScrollValues();
        }
        protected Dictionary<Point, Colors> ColoredSlots { get; private set; }
        protected Dictionary<Point, int> FlashSlots { get; private set; }

        public enum Themes { Dark, Light }
        const string SpriteGroup = "UI/Inventory";
        /// <summary>
        /// Dark-theme slot frames per colour, indexed 0 neutral, 1 hover, 2 press; the Light theme
        /// ignores colour and uses the paper frames.
        /// </summary>
        public Dictionary<Colors, string[]> DarkColors = new Dictionary<Colors, string[]>() { { Colors.Default, new string[] { "slot_neutral", "slot_hover", "slot_press" } }, { Colors.Green, new string[] { "greenslot_neutral", "greenslot_hover", "greenslot_press" } }, { Colors.Red, new string[] { "redslot_neutral", "redslot_hover", "redslot_press" } }, { Colors.Highlight, new string[] { "highlightslot_neutral", "highlightslot_hover", "highlightslot_press" } }, { Colors.Grey, new string[] { "greyslot_neutral", "greyslot_hover", "greyslot_press" } } };
        private Themes theme;
        string SlotNeutralSprite(Colors color) => theme == Themes.Light ? "slot_paper_neutral" : DarkColors[color][0];
        string SlotHoverSprite(Colors color) => theme == Themes.Light ? "slot_paper_hover" : DarkColors[color][1];
        string SlotPressSprite(Colors color) => theme == Themes.Light ? "slot_paper_press" : DarkColors[color][2];
        public enum Colors { Default, Red, Green, Highlight, Grey }
        protected Point Coordinate => coordinate;
        protected Point GridSize { get; private set; }
        protected Point ItemSize { get; private set; }
        public UIFeature_Pressable Pressable { get; protected set; }
        public UIFeature_Pressable RightPressable { get; protected set; }
        Point resizeCursor;
        protected Vector2 RealScroll { get; private set; }
        Point coordinate;
        Vector2 idealScroll;
        NewSprite slot;
        public ScrollBarBase scrollBar { get; protected set; }
        public bool AllowScrollingOffBottom { get; set; } = false;
        public bool AllowScrollingOffTop { get; set; } = false;
        protected abstract int ItemCount { get; }
        /// <summary>
        /// Never fewer than the visible rows: 10 items in 4 columns with 2 visible rows gives
        /// max(2, ceil(2.5)) = 3.
        /// </summary>
        int RowCount => Math.Max(GridSize.Y, (int)Math.Ceiling((float)ItemCount / GridSize.X));
        int CurrentIndex => coordinate.Y * GridSize.X + coordinate.X;
        int GetIndex(Point otherCoordinate) => otherCoordinate.Y * GridSize.X + otherCoordinate.X;
        bool itemSelectedFirstTime;

        /// <summary>
        /// The element size is the visible viewport, grid size times item size; on selection the
        /// slot nearest the cursor is chosen.
        /// </summary>
        public UIGridBase(UIElementBase parent, Themes theme, Point location, Point gridSize, Point itemSize, Point resizeCursor) : base(parent, new Rectangle(location, gridSize * itemSize), true)
        {
            GridSize = gridSize;
            ItemSize = itemSize;
            this.resizeCursor = resizeCursor;
            this.theme = theme;
            ColoredSlots = new Dictionary<Point, Colors>();
            FlashSlots = new Dictionary<Point, int>();
            Selected += SelectItemNearestCursor;
            slot = new NewSprite(SpriteGroup, SlotNeutralSprite(Colors.Default), null);
        }

        /// <summary>
        /// Set by SetCoordinate so that Set calls are ignored until the next Update starts, which
        /// is where the flag is cleared.
        /// </summary>
        bool justForcedCoordinate;
        protected override void Update()
        {
            justForcedCoordinate = false;
            // JustSelected skips the frame in which the grid became selected, so the input that
            // selected it does not also move the cursor.
            if (IsSelfOrParentSelected && !JustSelected)
            {
                if (Action(UIManagerBase.Actions.Left)) Scroll(new Point(-1, 0));
                if (Action(UIManagerBase.Actions.Right)) Scroll(new Point(1, 0));
                if (Action(UIManagerBase.Actions.Up)) Scroll(new Point(0, -1));
                if (Action(UIManagerBase.Actions.Down)) Scroll(new Point(0, 1));
            }
            
            // Round off just enough so we don't get stuck half scrolling on a line.
            if (scrollBar?.Grabbed == false)
                idealScroll = new Vector2((float)Math.Round(idealScroll.X), (float)Math.Round(idealScroll.Y));

            if (Manager.UsingMouse)
            {
                // Only positions inside the grid columns count. The cell is the mouse position
                // divided by item size plus the whole-row scroll, and each wheel unit moves the
                // target one row.
                if (MouseOver(true) && MousePositionInside.X < GridSize.X * ItemSize.X)
                {
                    Vector2 unclamped = MousePositionInside.ToVector2() / ItemSize.ToVector2();
                    Point set = new Point((int)Math.Floor(unclamped.X), (int)Math.Floor(unclamped.Y));
                    Set(set + idealScroll.ToPoint());
                    idealScroll.Y -= BaseGame.mouseInput.GetScrollWheelDifference();
                }
                else
                    HideTooltips();
            }

            if (!IsSelfOrParentSelected)
                HideTooltips();

            // Pressing is disabled on empty cells whose index is at or beyond ItemCount.
            if (Pressable != null)
                Pressable.Enabled = GetIndex(Coordinate) < ItemCount;
            if (RightPressable != null)
                RightPressable.Enabled = GetIndex(Coordinate) < ItemCount;

            ClampScrollValues();
            // Scroll is clamped before easing so RealScroll never heads toward an out-of-range
            // target; children are then shifted up by the scroll in pixels and clipped to the
            // viewport.
            RealScroll = UIManagerBase.Move(RealScroll, idealScroll, 1f);
            OffsetChildren = (RealScroll * ItemSize.ToVector2() * -1f).ToPoint();
            ScissorChildren = true;

            ContentSize = new Point(Offset.Width, RowCount * ItemSize.Y);
            ScrollPosition = RealScroll * ItemSize.ToVector2();
            ViewPortSize = Offset.Size;
            // Right is blocked at the last column, or at the last item when there are fewer items
            // than columns.
            ScrollBlocks[Directions.Left] = coordinate.X > 0;
            ScrollBlocks[Directions.Right] = coordinate.X < Math.Min(GridSize.X - 1, ItemCount - 1);
            ScrollBlocks[Directions.Up] = coordinate.Y > 0;
            ScrollBlocks[Directions.Down] = coordinate.Y < RowCount;
        }

        void ClampScrollValues()
        {
            // Limits scroll to 0..RowCount - GridSize.Y, which is never negative because RowCount
            // is at least GridSize.Y: 3 rows with 2 visible allows 0 to 1.
            idealScroll.Y = MathHelper.Clamp(idealScroll.Y, 0, RowCount - GridSize.Y);
            RealScroll = new Vector2(RealScroll.X, MathHelper.Clamp(RealScroll.Y, 0, RowCount - GridSize.Y));
        }

        protected virtual void HideTooltips() { }

        protected virtual void NewCoordinateSelected() { }
        /// <summary>
        /// Clamps to the grid columns and existing rows, and does nothing between SetCoordinate and
        /// the next Update.
        /// </summary>
        protected void Set(Point coordinate)
        {
            if (justForcedCoordinate)
                return;
            this.coordinate = new Point(MathHelper.Clamp(coordinate.X, 0, GridSize.X - 1), MathHelper.Clamp(coordinate.Y, 0, RowCount - 1));
            NewCoordinateSelected();
        }
        /// <summary>
        /// After the first selection, a moved mouse skips this because hover already sets the
        /// coordinate. It scans the visible rows for the cell whose top-left corner is closest to
        /// the cursor centre, and the set flag makes the first cell win before any distance is
        /// compared.
        /// </summary>
        void SelectItemNearestCursor()
        {
            if (itemSelectedFirstTime && BaseGame.mouseInput.HasMouseLocationChanged(false))
                return;

            Point bestCoordinate = new Point(int.MaxValue);
            Vector2 cursorCenter = Root.Cursor.Rect.Center.ToVector2();
            // The target scroll is truncated to whole rows for the scan.
            int roundScroll = (int)idealScroll.Y;
            bool set = false;
            for (int y = roundScroll; y < GridSize.Y + roundScroll; y++)
            {
                for (int x = 0; x < GridSize.X; x++)
                {
                    var testPos = Position.Location + new Point(x, y - roundScroll) * ItemSize;
                    var testBest = Position.Location + (bestCoordinate + new Point(0, -roundScroll))* ItemSize;

                    if (!set || Vector2.Distance(testPos.ToVector2(), cursorCenter) < Vector2.Distance(testBest.ToVector2(), cursorCenter))
                    {
                        bestCoordinate = new Point(x, y);
                        set = true;
                    }
                }
            }
            Set(bestCoordinate);

            if (!itemSelectedFirstTime)
                itemSelectedFirstTime = true;
        }

        public void ResetScroll()
        {
            RealScroll = Vector2.Zero;
            idealScroll = Vector2.Zero;
        }

        /// <summary>
        /// Unlike Set, this does not clamp the coordinate.
        /// </summary>
        public void SetCoordinate(Point coordinate)
        {
            this.coordinate = coordinate;
            NewCoordinateSelected();
            justForcedCoordinate = true;
        }

        /// <summary>
        /// Edges wrap only on a fresh press (ActionDownOnly); held repeats stop at the edge.
        /// Vertical wrap can be replaced by handing the movement to Root when scrolling off the top
        /// or bottom is allowed.
        /// </summary>
        void Scroll(Point direction)
        {
            Point saveCoordinate = coordinate;
            coordinate += direction;
            if (coordinate.X < 0)
            {
                if (ActionDownOnly(UIManagerBase.Actions.Left, false, false))
                    coordinate.X = GridSize.X - 1;
                else
                    coordinate.X = 0;
            }
            if (coordinate.X >= GridSize.X)
            {
                if (ActionDownOnly(UIManagerBase.Actions.Right, false, false))
                    coordinate.X = 0;
                else
                    coordinate.X = GridSize.X - 1;
            }
            if (coordinate.Y < 0)
            {
                if (ActionDownOnly(UIManagerBase.Actions.Up, false, false))
                {
                    if (AllowScrollingOffTop)
                        Root.Scroll(new Point(0, -1));
                    else
                        coordinate.Y = RowCount - 1;
                }
                else
                    coordinate.Y = 0;
            }
            if (coordinate.Y >= RowCount)
            {
                if (ActionDownOnly(UIManagerBase.Actions.Down, false, false))
                {
                    if (AllowScrollingOffBottom)
                        Root.Scroll(new Point(0, 1));
                    else
                        coordinate.Y = 0;
                }
                else
                    coordinate.Y = RowCount - 1;
            }
            // Moves the target scroll until the row is visible: with 2 visible rows and scroll 0,
            // moving to row 2 raises idealScroll to 1.
            while (coordinate.Y < (int)idealScroll.Y)
                idealScroll.Y--;
            while (coordinate.Y >= (int)idealScroll.Y + GridSize.Y)
                idealScroll.Y++;
            NewCoordinateSelected();

            // The move sound plays only if the coordinate actually changed.
            if (saveCoordinate != coordinate)
                Manager.MoveSound();
        }

        /// <summary>
        /// Uses idealScroll rather than RealScroll, so the cursor goes to where the scroll will
        /// settle; resizeCursor grows the rectangle on every side.
        /// </summary>
        public override void PositionCursor(UIFeature_Cursor cursor)
        {
            cursor.SetCursor((Position.Location + coordinate * ItemSize - idealScroll.ToPoint() * ItemSize - resizeCursor).ToVector2(), (ItemSize + resizeCursor * new Point(2)).ToVector2());
        }

        /// <summary>
        /// One shared sprite is reconfigured and drawn for every cell, up to max(ItemCount, visible
        /// cell count) slots.
        /// </summary>
        protected override void DrawUnique(BaseGame game, Color color)
        {
            slot.Color = color;
            Colors slotColor;
            for (int i = 0; i < Math.Max(ItemCount, GridSize.X * GridSize.Y); i++)
            {
                int x = i % GridSize.X;
                int y = i / GridSize.X;
                // Cell position minus the eased scroll in pixels, then moved to the cell centre.
                Point position = Position.Location + new Point(x * ItemSize.X, y * ItemSize.Y) - (RealScroll * ItemSize.Y).ToPoint();
                position += ItemSize / new Point(2);

                slotColor = Colors.Default;
                int frames;
                // The stored value is an end frame: remaining = value - Root.Frames, and the slot
                // blinks 10 frames on, 10 off while positive. Remaining 25 gives 25 % 20 = 5, so
                // it is highlighted; remaining 15 is not.
                if (FlashSlots.TryGetValue(new Point(x, y), out frames))
                {
                    frames -= Root.Frames;
                    if (frames > 0 && frames % 20 < 10)
                        slotColor = Colors.Highlight;
                }
                // Without an active flash, the slot takes its ColoredSlots colour, or Default if
                // it has none.
                if (slotColor != Colors.Highlight && !ColoredSlots.TryGetValue(new Point(x, y), out slotColor))
                    slotColor = Colors.Default;

                bool anyPressed = Pressable?.State == UIFeature_Pressable.States.Press || RightPressable?.State == UIFeature_Pressable.States.Press;
                bool anyHovered = Pressable?.State == UIFeature_Pressable.States.Hover || RightPressable?.State == UIFeature_Pressable.States.Hover;

                // Only cells whose centre lies between 32 px above the top and the bottom edge are
                // drawn.
                if (position.Y > Position.Y - 32  && position.Y < Position.Bottom)
                {
                    // With no items, every slot uses the neutral frame regardless of press or
                    // hover.
                    if (ItemCount > 0)
                    {
                        if (coordinate.X == x && coordinate.Y == y && anyPressed)
                            slot.SetSprite(SpriteGroup, SlotPressSprite(slotColor), false);
                        else if (coordinate.X == x && coordinate.Y == y && anyHovered)
                            slot.SetSprite(SpriteGroup, SlotHoverSprite(slotColor), false);
                        else
                            slot.SetSprite(SpriteGroup, SlotNeutralSprite(slotColor), false);
                    }
                    else
                        slot.SetSprite(SpriteGroup, SlotNeutralSprite(slotColor), false);
                    // The frame is centred on the cell and the result is multiplied by Scale.
                    slot.Draw((position - slot.SpriteFrame.SourceSize / new Point(2)) * Scale, null, null, null, null, false);
                }
            }
        }


    }
}
