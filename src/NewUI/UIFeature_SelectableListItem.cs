/*
 * Animates a list item sideways while it is the active one and tracks which sibling is active.
 * Each enabled update decides whether the item is active from the root's selected element or from
 * a click flag, fires Selected on becoming active, and eases the element left by leftDistance
 * using a 0 to 1 progress value. A Pressable added in the constructor plays sounds on press and
 * release, calls Click, and nudges a second element down while pressed. Click and SetIsSelectedOne
 * clear the flag on every sibling's feature of this type before setting their own.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI {
    /// <summary>
    /// Adds movement animations, sound support and an optional selection callback to an item in a list
    /// </summary>
    public class UIFeature_SelectableListItem : UIFeatureBase {
        public UIFeature_Pressable Pressable { get; private set; }

        /// <summary>
        /// Progress step per enabled update; at 0.1 the item takes ten updates to go from rest to
        /// full offset.
        /// </summary>
        private float speed = 0.1f;
        private float lerp;

        public event System.Action Selected;
        public bool IsSelected {
            get {
                return active;
            }
        }
        public bool WasSelectedLastFrame {
            get {
                return wasActive;
            }
        }

        private bool clickedToMouseSelect;
        private bool active;
        private bool wasActive;
        private bool mouseMustClickToSelect;
        /// <summary>
        /// When false, the active state comes only from clickedToMouseSelect, as set by
        /// SetIsSelectedOne or Click, rather than from the root's selection.
        /// </summary>
        public bool IsManuallySelectable = true;
        private int leftDistance;
        private UIElementBase elementToPressDown;
        private bool setElementAsSelected;

        public UIFeature_SelectableListItem(UIElementBase element, UIElementBase elementToPressDown, int leftDistance, bool mouseMustClickToSelect, bool setElementAsSelected) : base(element) {
            this.leftDistance = leftDistance;
            this.elementToPressDown = elementToPressDown;
            this.mouseMustClickToSelect = mouseMustClickToSelect;
            this.setElementAsSelected = setElementAsSelected;

            // Items that need a click cannot be selected by mouseover, so in that mode selection
            // changes through Click.
            if (mouseMustClickToSelect) element.NoSelectionWithMouseover = true;
            Pressable = element.AddFeature(new UIFeature_Pressable(element, UIManagerBase.Actions.None, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.IfSelfSelected, false, Click, false, null), true) as UIFeature_Pressable;
            Pressable.DownClicked += () => {
                SoundManager.Play("UI-ButtonDown-Paper", 1, 0);
            };
            Pressable.Clicked += () => {
                SoundManager.Play("UI-ButtonUp-Paper", 1, 0);
            };
            // Detaching clears both flags, so a re-added item starts inactive and Selected can
            // fire again.
            element.OnSetParent += (UIElementBase parent) => {
                if (parent == null) {
                    active = false;
                    wasActive = false;
                }
            };
        }

        /// <summary>
        /// Removes every Selected handler, including ones added elsewhere.
        /// </summary>
        public void ClearSelectedActions() {
            Selected = null;
        }

        /// <summary>
        /// Click action, used by the Pressable
        /// </summary>
        private void Click() {
            if (mouseMustClickToSelect) {
                // Requires a parent; clears the flag on every sibling's feature, this one
                // included, so only this item is left flagged.
                foreach (UIElementBase child in Element.Parent.children) {
                    foreach (UIFeatureBase feature in child.Features) {
                        if (feature is UIFeature_SelectableListItem list) {
                            list.clickedToMouseSelect = false;
                        }
                    }
                }
                clickedToMouseSelect = true;
                if (setElementAsSelected) Element.Root.Select(Element);
            }
        }

        public void SetIsSelectedOne(bool selected, bool instantAnimation) {
            foreach (UIElementBase child in Element.Parent.children) {
                foreach (UIFeatureBase feature in child.Features) {
                    if (feature is UIFeature_SelectableListItem list) {
                        list.clickedToMouseSelect = false;
                        // Resets each sibling's progress and runs one update at once, refreshing
                        // the sibling's position only if its offset moved, so inactive siblings
                        // land on their original offset within this call.
                        if (instantAnimation) {
                            list.lerp = 0f;
                            Rectangle start = list.Element.Offset;
                            list.EnabledUpdate(false);
                            if (start != list.Element.Offset) child.UpdatePosition(true);
                        }
                    }
                }
            }
            clickedToMouseSelect = selected;
            if (setElementAsSelected && selected) Element.Root.Select(Element);
            // Sets this item's progress to its end value before one update; because EnabledUpdate
            // steps by speed and clamps, an item found active stays at 1 (full leftDistance) and
            // an inactive one stays at 0.
            if (instantAnimation) {
                lerp = selected ? 1 : 0;
                Rectangle start = Element.Offset;
                EnabledUpdate(false);
                if (start != Element.Offset) Element.UpdatePosition(true);
            }
        }

        protected override void DisabledUpdate(bool awaitClose) {
        }

        protected override void EnabledUpdate(bool awaitClose) {
            if (Element.Parent == null) return;

            wasActive = active;
            // Active is recomputed only for items that are not manually selectable or while the
            // root's selected element has this feature; otherwise it keeps its last value, so
            // moving selection to another kind of element leaves this item as it was.
            if (!IsManuallySelectable || (Element.Root.SelectedElement?.HasFeature(typeof(UIFeature_SelectableListItem)) ?? false)) {
                bool prevSelected = false;
                if (IsManuallySelectable) {
                    // In mouse display mode with click-to-select, the click flag decides.
                    // Otherwise the root's selection decides and is copied into the flag, so
                    // switching to mouse mode starts from the current selection.
                    if (UIManagerBase.UsingMouseDisplayMode && mouseMustClickToSelect) {
                        prevSelected = clickedToMouseSelect;
                    } else {
                        if (Element.Root?.SelectedElement == Element) {
                            prevSelected = true;
                        }
                        clickedToMouseSelect = prevSelected;
                    }
                } else
                    prevSelected = clickedToMouseSelect;
                active = prevSelected;
            }

            if (!wasActive && active) Selected?.Invoke();
            // Example: an item becoming active moves from rest through 0.1, 0.2 and so on to 1.0
            // over ten updates, then holds at 1.
            lerp = MathHelper.Clamp(lerp += active ? speed : -speed, 0, 1);
            // Back easing overshoots, so entering briefly passes beyond leftDistance; leaving uses
            // BackEaseIn as progress falls back to 0.
            if (active)
                Element.Offset.X = Element.OriginalOffset.X -
                    (int)PennerDoubleAnimation.BackEaseOut(lerp, 0, leftDistance, 1);
            else
                Element.Offset.X = Element.OriginalOffset.X -
                    (int)PennerDoubleAnimation.BackEaseIn(lerp, 0, leftDistance, 1);

            // Places elementToPressDown one pixel below its original offset while the Pressable is
            // pressed.
            elementToPressDown.Offset.Y = elementToPressDown.OriginalOffset.Y + (Pressable.Pressed ? 1 : 0);
        }
    }
}
