/*
 * Base class for a screen or mode of the game. The host BaseGame calls its virtual hooks:
 * updating, several drawing passes (scene, 3D, overlays, lighting masks, water flow, clouds) and
 * queries such as wind or interior checks. Subclasses override only what they need, and the base
 * supplies empty or neutral defaults (zero wind, zero counts, false flags, a default LUT pair).
 * The one shared state is the protected controls list. Update runs UpdateControls and both overlay
 * draws run DrawControls, so an override that skips base stops its GUI controls from updating or
 * drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace MonoProtoFramework
{
	public class GameStateBase
	{
		/// <summary>
		/// Filled by subclasses and walked by index, so controls update and draw in the order they
		/// were added.
		/// </summary>
		protected List<GUI.GUIControlBase> controls = new List<GUI.GUIControlBase>();
		public int FallbackWidth = 1920;
		public int FallbackHeight = 1080;

		public virtual Vector2 WindPower(Vector2 atPosition)
		{
			return Vector2.Zero;
		}
		public virtual void Initialise(BaseGame game) { }
		public virtual void Dispose() { }
		public virtual void UpdateEvenDuringHitStop(GameTime gameTime, BaseGame game) { }
		/// <summary>
		/// The default Update only updates the GUI controls, so an override must call base.Update
		/// or UpdateControls to keep them working.
		/// </summary>
		public virtual void Update(GameTime gameTime, BaseGame game)
		{
			UpdateControls();
		}
		public virtual bool GamepadDisabled() { return false; }

		public void UpdateControls()
		{						
			for (int i = 0; i < controls.Count; i++)
			{
				controls[i].Update();
			}			
		}

		public virtual void Draw(GameTime gameTime, BaseGame game) { }
		public virtual void Draw3D(GameTime gameTime, BaseGame game) { }
		public virtual void UpdateDebug(GameTime gameTime) { }
		public virtual Renderer.LUTPair GetLUTPair()
		{
			return default(Renderer.LUTPair);
		}
		public virtual void DrawOverlay(BaseGame game) {
			DrawControls(game);
		}
		public virtual void DrawBlurLevelOverlay(BaseGame game) { DrawControls(game); }

		/// <summary>
		/// Every control is drawn with the BODY text style, whatever the overlay pass that calls
		/// this.
		/// </summary>
		public void DrawControls(BaseGame game)
		{
			for (int i = 0; i < controls.Count; i++)
			{
				controls[i].Draw(game, TextStyleEnum.BODY);
			}
		}
				
		/// <summary>
		/// The base draws nothing and returns 0.
		/// </summary>
		public virtual int DrawLightingMask_PreBlur(BaseGame game) { return 0; }

		public virtual void DrawLightingMask_PostBlur(BaseGame game) { }

		public virtual void DrawShadowLayer() { }
		public virtual void DrawLighting(BaseGame game, int lightGroup) { }
		public virtual void DrawSceneToLight(GameTime gameTime, BaseGame game) { }
		public virtual void DrawWaterFlow(BaseGame game) { }
		public virtual void DrawWaterFlowMask(BaseGame game) { }
		public virtual int WaterSourcesOnScreen() { return 0; }
		public virtual bool OverrideIsPositionInterior() { return false; }
		/// <summary>
		/// The base reports no position as interior, and OverrideIsPositionInterior returns false
		/// alongside it.
		/// </summary>
		public virtual bool IsPositionInterior(Vector2 position) { return false; }
		public virtual void PrepForCameraMove() { }
		public virtual void DrawToBuffer(BaseGame baseGame) { }
		public virtual void DrawCloudOverlay(BaseGame baseGame, List<Vector2> cloudEdgePoints, float scale) { }

		// can handle multiple presses at a time but probably not great?
		public virtual bool CheckKeybindings()
		{
			return BaseGame.IsKeyDown_Old(Keys.W) ||
				BaseGame.IsKeyDown_Old(Keys.A) || 
				BaseGame.IsKeyDown_Old(Keys.S) || 
				BaseGame.IsKeyDown_Old(Keys.D) ||
				BaseGame.IsKeyDown_Old(Keys.E) || 
				BaseGame.IsKeyDown_Old(Keys.Up) || 
				BaseGame.IsKeyDown_Old(Keys.Down) || 
				BaseGame.IsKeyDown_Old(Keys.Left) ||
				BaseGame.IsKeyDown_Old(Keys.Right);
		}

		public virtual void Cleanup()
		{}

		public virtual bool HasFallbackForUnsupportedResolution() { return false; }

		public virtual void UpdateWhileInactive(GameTime gameTime) { }
	}
}
