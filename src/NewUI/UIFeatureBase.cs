/*
 * Runs a behaviour attached to a UI element. Each frame, Update calls EnabledUpdate only when all
 * of these hold: the element's root exists and is the current root or overlay (or the element is
 * itself such a root), the element is not disabled, it is visible, and the feature is enabled.
 * Otherwise Update calls DisabledUpdate. Input queries are forwarded to the element's root.
 */
using Microsoft.Xna.Framework;
using System;

namespace MonoProtoFramework.NewUI
{
    public class UIFeatureBase
    {
        public UIElementBase Element { get; protected set; }
        public bool Enabled { get; set; }
        public UIFeatureBase(UIElementBase element)
        {
            Element = element;
            Enabled = true;
        }
        protected virtual void EnabledUpdate(bool awaitClose) { }
        protected virtual void DisabledUpdate(bool awaitClose) { }
        public void Update(bool awaitClose)
        {
            if (Element.Root != null && ((Element is UIRoot && ((UIRoot)Element).IsCurrentRootOrOverlay) || Element.Root.IsCurrentRootOrOverlay) && Element.Disabled == UIElementBase.DisabledValues.NotDisabled && Enabled && Element.Visible)
                EnabledUpdate(awaitClose);
            else
                DisabledUpdate(awaitClose);
        }
        public virtual void Draw(BaseGame game, Color color)
        { }
        public bool Action(UIManagerBase.Actions mapping)
        {
            // Unlike Update, these input helpers do not check Element.Root for null, so the
            // element must already be attached to a root.
            return Element.Root.RootAction(mapping);
        }
        public bool ActionJustDown(UIManagerBase.Actions mapping, bool orClick = false, bool andRemove = false)
        {
            return Element.Root.RootActionJustDown(mapping, orClick, andRemove);
        }
        public bool ActionHeld(UIManagerBase.Actions mapping)
        {
            return Element.Root.RootActionHeld(mapping);
        }
    }
}
