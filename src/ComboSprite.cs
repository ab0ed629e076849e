using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework
{
    /// <summary>
    /// A sprite built from several components, drawn in list order so later components cover
    /// earlier ones. Component positions are relative to an origin given when drawing. All edits
    /// act on currentComponent, which stays inside the list whenever the list is not empty.
    /// </summary>
    public class ComboSprite
    {
        public List<ComboSpriteComponent> components = new List<ComboSpriteComponent>();

        /// <summary>
        /// Category names for this combo sprite. ComboSpriteData.GetSortedTagNames gathers them.
        /// </summary>
        public List<string> Tags = new List<string>();

        /// <summary>
        /// Index into components of the component being edited. Editor state, not saved.
        /// </summary>
        [XmlIgnore]
        public int currentComponent = 0;

        public ComboSprite()
        {
        }

        /// <summary>
        /// Copies every component, so editing the copy leaves the original alone.
        /// </summary>
        public ComboSprite(ComboSprite source)
        {
            foreach (ComboSpriteComponent component in source.components)
            {
                components.Add(component.Copy());
            }
            Tags.AddRange(source.Tags);
            currentComponent = source.currentComponent;
        }

        private bool HasComponent(int idx)
        {
            return idx >= 0 && idx < components.Count;
        }

        /// <summary>
        /// An index outside the list keeps the current selection.
        /// </summary>
        public void SelectComponent(int idx)
        {
            if (HasComponent(idx))
            {
                currentComponent = idx;
            }
        }

        /// <summary>
        /// Steps the selection by delta and wraps at both ends.
        /// </summary>
        public void ChangeComponent(int delta)
        {
            if (components.Count == 0)
                return;

            currentComponent = ((currentComponent + delta) % components.Count + components.Count) % components.Count;
        }

        /// <summary>
        /// Sets the sprite index of the current component. Does nothing without components.
        /// </summary>
        public void ChangeSprite(int spriteIdx)
        {
            if (HasComponent(currentComponent))
            {
                components[currentComponent].SpriteIdx = spriteIdx;
            }
        }

        public void SetCurrentComponentSprite(int spriteIdx)
        {
            ChangeSprite(spriteIdx);
        }

        /// <summary>
        /// Returns -1 when there are no components.
        /// </summary>
        public int GetCurrentSprite()
        {
            return HasComponent(currentComponent) ? components[currentComponent].SpriteIdx : -1;
        }

        public Point GetCurrentComponentPosition()
        {
            return HasComponent(currentComponent) ? components[currentComponent].RelativeLocation : Point.Zero;
        }

        /// <summary>
        /// Takes the component at fromIdx out and puts it in at toIdx, shifting the ones between.
        /// Moving it back from toIdx to fromIdx restores the old order, which undo relies on. The
        /// selection stays on the component that was selected.
        /// </summary>
        public void SwitchComponentPosition(int fromIdx, int toIdx)
        {
            if (!HasComponent(fromIdx) || !HasComponent(toIdx) || fromIdx == toIdx)
                return;

            ComboSpriteComponent selected = components[currentComponent];
            ComboSpriteComponent moved = components[fromIdx];
            components.RemoveAt(fromIdx);
            components.Insert(toIdx, moved);
            currentComponent = components.IndexOf(selected);
        }

        /// <summary>
        /// Moves the current component one place earlier in the list, so it is drawn sooner.
        /// </summary>
        public void MoveComponentUp()
        {
            if (HasComponent(currentComponent) && currentComponent > 0)
            {
                SwitchComponentPosition(currentComponent, currentComponent - 1);
            }
        }

        public void MoveComponentDown()
        {
            if (HasComponent(currentComponent) && currentComponent < components.Count - 1)
            {
                SwitchComponentPosition(currentComponent, currentComponent + 1);
            }
        }

        /// <summary>
        /// Adds at the end of the list, on top of the others, and selects the new component.
        /// </summary>
        public void AddComponent(ComboSpriteComponent component)
        {
            components.Add(component);
            currentComponent = components.Count - 1;
        }

        /// <summary>
        /// Inserts at index, clamped into the list, and selects the inserted component.
        /// </summary>
        public void AddComponent(ComboSpriteComponent component, int index)
        {
            index = MathHelper.Clamp(index, 0, components.Count);
            components.Insert(index, component);
            currentComponent = index;
        }

        /// <summary>
        /// Places the component's top left at the mouse, relative to the editor's origin
        /// ComboSpriteEditor.comboSpriteStartPoint, where the picker drew the dragged sprite.
        /// </summary>
        public void AddComponentAtMousePosition(ComboSpriteComponent component)
        {
            component.RelativeLocation = BaseGame.MouseRelativePosition.Location - ComboSpriteEditor.comboSpriteStartPoint;
            AddComponent(component);
        }

        /// <summary>
        /// The selection stays on the same component when an earlier one is removed, and moves to
        /// the new last component when the last one is removed.
        /// </summary>
        public void RemoveComponent(int idx)
        {
            if (!HasComponent(idx))
                return;

            components.RemoveAt(idx);
            if (currentComponent > idx)
            {
                currentComponent--;
            }
            currentComponent = MathHelper.Clamp(currentComponent, 0, Math.Max(0, components.Count - 1));
        }

        public void RemoveCurrentComponent()
        {
            RemoveComponent(currentComponent);
        }

        /// <summary>
        /// Adds delta to the current component's position.
        /// </summary>
        public void MoveComponent(Point delta)
        {
            if (HasComponent(currentComponent))
            {
                components[currentComponent].RelativeLocation += delta;
            }
        }

        public void MoveComponent(int x, int y)
        {
            MoveComponent(new Point(x, y));
        }

        /// <summary>
        /// Union of all component bounds, relative to the origin. Empty when there are no
        /// components.
        /// </summary>
        private Rectangle GetBounds()
        {
            if (components.Count == 0)
                return Rectangle.Empty;

            Rectangle bounds = components[0].GetRelativeBounds();
            for (int i = 1; i < components.Count; i++)
            {
                bounds = Rectangle.Union(bounds, components[i].GetRelativeBounds());
            }
            return bounds;
        }

        /// <summary>
        /// Size of the area from the origin to the far edges of all components, so a box of this
        /// size at the draw origin holds every component at a positive offset. Zero when there are
        /// no components.
        /// </summary>
        public Point GetSize()
        {
            if (components.Count == 0)
                return Point.Zero;

            return Rectangle.Union(new Rectangle(0, 0, 0, 0), GetBounds()).Size;
        }

        /// <summary>
        /// Draws every component at origin and sets their ActualLocation. Outlines go on top:
        /// component outlines with the current one in purple, the whole combo sprite's bounds,
        /// and the highlighted component (-1 for none) in gold, as the editor's list marks it.
        /// </summary>
        public void EditorDraw(BaseGame game, Point origin, int highlightedComponent, bool showComponentOutline, bool showOverallOutline)
        {
            for (int i = 0; i < components.Count; i++)
            {
                components[i].Draw(game, origin);
            }

            if (showComponentOutline)
            {
                for (int i = 0; i < components.Count; i++)
                {
                    if (i != currentComponent)
                    {
                        game.DrawRectOutline(Color.White, components[i].ActualLocation, 1f);
                    }
                }
                if (HasComponent(currentComponent))
                {
                    game.DrawRectOutline(Color.Purple, components[currentComponent].ActualLocation, 3f);
                }
            }

            if (showOverallOutline && components.Count > 0)
            {
                Rectangle bounds = GetBounds();
                bounds.Offset(origin);
                game.DrawRectOutline(Color.LightBlue, bounds, 1f);
            }

            if (HasComponent(highlightedComponent))
            {
                game.DrawRectOutline(Color.Gold, components[highlightedComponent].ActualLocation, 2f);
            }
        }

        /// <summary>
        /// One line for the editor: component count, the selected component as numbered in the
        /// editor's list with its sprite, and any tags.
        /// </summary>
        public override string ToString()
        {
            string text = components.Count + " parts";
            if (HasComponent(currentComponent))
            {
                text += " | #" + (currentComponent + 1) + ": sprite " + components[currentComponent].SpriteIdx;
            }
            if (Tags.Count > 0)
            {
                text += " | " + string.Join(", ", Tags);
            }
            return text;
        }
    }
}
