using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// UIElement that automatically drops UIElements to a "slot"
    /// </summary>
    public class UI_DropSlots : UIElementBase {
        /// <summary>
        /// Maps each slot marker element to what it holds, or null when empty; slotList keeps the
        /// order used by slot indices.
        /// </summary>
        private Dictionary<UIElementBase, UIElementBase> slots;
        public List<UIElementBase> slotList;

        public int SlotCount {
            get { return slots.Count; }
        }

        public UIElementBase GetSlotContents(int i) {
            // Throws if i is outside the slot range.
            return slots[slotList[i]];
        }

        public UI_DropSlots(UIElementBase parent) : base(parent, Rectangle.Empty, false) {
            slots = new Dictionary<UIElementBase, UIElementBase>();
            slotList = new List<UIElementBase>();
        }

        /// <summary>
        /// Adds a slot at the offset specified.
        /// </summary>
        /// <param name="offset">Offset to put the slot at</param>
        /// <returns></returns>
        public UI_DropSlots AddSlot(Point offset) {
            // Each slot is an empty child element placed at the offset; AddSlot returns this so
            // calls can be chained.
            UIEmpty element = new UIEmpty(this, offset);
            slots.Add(element, null);
            slotList.Add(element);
            return this;
        }

        /// <summary>
        /// Gets the offset of the slot with index <paramref name="i"/>
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Point GetSlotOffset(int i) {
            return slotList[i].Offset.Location;
        }

        /// <summary>
        /// Gets the index of the slot that <paramref name="element"/> is dropping to
        /// </summary>
        /// <param name="element"></param>
        /// <returns>The index of the slot holding <paramref name="element"/>, returns -1 if not slotted</returns>
        public int GetSlotFor(UIElementBase element) {
            for (int i = 0; i < slotList.Count; i++)
                if (slots[slotList[i]] == element) return i;
            return -1;
        }

        protected override void Update() {
            foreach (UIElementBase slot in slotList) {
                // Contents marked ReadyToDestroy are cleared, freeing the slot for later
                // placements.
                if (slots[slot]?.ReadyToDestroy ?? false)
                    slots[slot] = null;
            }
        }

        /// <summary>
        /// Attempts to place an element to a slot.
        /// </summary>
        /// <param name="elementToPlace"></param>
        /// <returns>If placed, it returns the offset of that at the slot.</returns>
        public Point? Place(UIElementBase elementToPlace) {
            // The nearest free slot is chosen by comparing absolute positions.
            Vector2 v = elementToPlace.Position.Location.ToVector2();
            float dist = float.MaxValue;
            UIElementBase nearestSlot = null;
            foreach (UIElementBase pos in slots.Keys) {
                if (slots[pos] != null && slots[pos] != elementToPlace) continue;
                if (Vector2.Distance(pos.Position.Location.ToVector2(), v) < dist) {
                    dist = Vector2.Distance(pos.Position.Location.ToVector2(), v);
                    nearestSlot = pos;
                }
            }
            // Returns null when every slot is full, and the element keeps its current slot.
            if (nearestSlot == null) return null;
            // Releasing first means an element never occupies two slots when it moves.
            Release(elementToPlace);
            slots[nearestSlot] = elementToPlace;
            // The slot position is converted into the element's parent's coordinates, so it can be
            // assigned directly as the element's offset.
            return Position.Location - elementToPlace.Parent.Position.Location + nearestSlot.Offset.Location;
        }

        /// <summary>
        /// Attempts to place an element to a slot.
        /// </summary>
        /// <param name="elementToPlace"></param>
        /// <param name="slot"></param>
        /// <returns>If placed, it returns the offset of that at the slot.</returns>
        public Point? Place(UIElementBase elementToPlace, int slot) {
            // Throws if the index is out of range; an occupied slot returns null and leaves the
            // element where it was.
            UIElementBase pos = slotList[slot];
            if (slots[pos] == null) {
                Release(elementToPlace);
                slots[pos] = elementToPlace;
                return Position.Location - elementToPlace.Parent.Position.Location + pos.Offset.Location;
            }
            return null;
        }

        /// <summary>
        /// Release the item from whichever slot it is in
        /// </summary>
        /// <param name="elementToRelease"></param>
        public void Release(UIElementBase elementToRelease) {
            UIElementBase occupiedSlot = null;
            foreach (UIElementBase pos in slots.Keys) {
                if (slots[pos] == elementToRelease) {
                    occupiedSlot = pos;
                    break;
                }
            }
            if (occupiedSlot != null)
                slots[occupiedSlot] = null;
        }

    }
}
