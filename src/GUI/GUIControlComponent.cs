/*
 * Row of buttons that manages one optional component through caller-supplied actions. An Add
 * button shows while HasComponent is false, Edit and Remove buttons show once it is true, and the
 * component name is drawn to their right. Clicks arrive through each button's Clicked event. The
 * add and remove handlers flip HasComponent before running the caller's action, so that action
 * already sees the new state. Update and Draw touch only the buttons for the current state, so
 * hidden buttons cannot fire.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.GUI
{
    public class GUIControlComponent : GUIControlBase
    {
        private GUIControlButton addButton;
        private GUIControlButton editButton;
        private GUIControlButton removeButton;
        private Action AddAction, EditAction, RemoveAction;
        private string ComponentName;

        /// <summary>
        /// Public so callers can set the starting state; Add sets it to true and Remove sets it to
        /// false.
        /// </summary>
        public bool HasComponent = false;

        public GUIControlComponent(Action edit, Action remove, Action add, string ComponentName)
        {
            this.ComponentName = ComponentName;
            // Each button is 20 pixels high and 10 pixels wider than its caption in the small GUI
            // font, and sits at the origin until UpdateLocation moves it.
            addButton = new GUIControlButton(new Rectangle(0, 0, BaseGame.GetStringWidth("Add", GlobalFonts.GUIFontSmall) + 10, 20), "Add", TextAlignment.Centre);
            editButton = new GUIControlButton(new Rectangle(0, 0, BaseGame.GetStringWidth("Edit", GlobalFonts.GUIFontSmall) + 10, 20), "Edit", TextAlignment.Centre);
            removeButton = new GUIControlButton(new Rectangle(0, 0, BaseGame.GetStringWidth("Remove", GlobalFonts.GUIFontSmall) + 10, 20), "Remove", TextAlignment.Centre);

            addButton.Clicked += AddButton_Clicked;
            editButton.Clicked += EditButton_Clicked;
            removeButton.Clicked += RemoveButton_Clicked;

            AddAction += add;
            EditAction += edit;
            RemoveAction += remove;
        }

        public override void ResetToDefault()
        {
        }

        public override void SetNewDefault()
        {
        }

        /// <summary>
        /// Only the caption changes; the button keeps the width measured for "Remove".
        /// </summary>
        public void AdjustRemoveButtonName(string newName)
        {
            removeButton.SetName(newName);
        }

        private void RemoveButton_Clicked(object sender)
        {
            HasComponent = false;
            RemoveAction?.Invoke();
        }

        private void EditButton_Clicked(object sender)
        {
            EditAction?.Invoke();
        }

        private void AddButton_Clicked(object sender)
        {
            HasComponent = true;
            AddAction?.Invoke();
        }

        public override void Draw(BaseGame game, TextStyleEnum textStyle = TextStyleEnum.BODY, SpriteFont font = null)
        {
            if (HasComponent)
            {
                editButton.Draw(game);
                removeButton.Draw(game);
            }
            else
            {
                addButton.Draw(game);
            }
            // The name is placed 10 pixels right of the Remove button even when only Add is shown,
            // so it stays in the same place in both states.
            game.DrawSmallString(ComponentName, new Vector2(removeButton.Location.Right + 10, removeButton.Location.Y), Color.White);
        }

        public override void Update()
        {
            if (HasComponent)
            {
                editButton.Update();
                removeButton.Update();
            }
            else
            {
                addButton.Update();
            }
        }

        public override void UpdateLocation(int x, int y)
        {
            // Add and Edit share the same corner because they are never shown together. Remove
            // goes 10 pixels right of Edit, so an Edit button 40 wide at x 100 puts Remove at 150.
            addButton.UpdateLocation(x, y);
            editButton.UpdateLocation(x, y);
            removeButton.UpdateLocation(x + editButton.Location.Width + 10, y);
        }

        /// <summary>
        /// Row height, which is the 20-pixel button height.
        /// </summary>
        public override int GetHeight()
        {
            return addButton.GetHeight();
        }
    }
}
