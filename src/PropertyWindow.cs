using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
	/// <summary>
	/// Lays out one slider per variable in a single column inside the given bounds.
	/// </summary>
	public class PropertyWindow
	{
		List<GUIControlBase> controls;
		Rectangle bounds;
		int spacepercontrol = 30;

		public PropertyWindow(Rectangle bounds)
		{
			controls = new List<GUIControlBase>();
			this.bounds = bounds;
		}

		//call this at the start of a frame if you are using variables taht might change.
		public void ClearList()
		{
			controls.Clear();
		}

		public void AddVariable(VariableBase variable)
		{
			//NOTE: for now only support sliders cause i'm lazy and i'll probably never need 
			// to make a on/off button for one of these in the property window
			controls.Add(new GUIControlSlider(new Rectangle(bounds.X + 10, bounds.Y + 10 + spacepercontrol * controls.Count, 250, spacepercontrol), 32, variable.Text, variable, false));
		}

		public void Update(GameTime gameTime)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				controls[i].Update();
			}
		}

		public void Draw(BaseGame game)
		{
			// Background is drawn at 40% opacity.
			game.DrawColoredRectangle(bounds, Color.Bisque * 0.4f);
			for (int i = 0; i < controls.Count; i++)
			{
				controls[i].Draw(game, TextStyleEnum.BODY);
			}
		}
	}
}
