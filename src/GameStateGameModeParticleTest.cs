/*
 * Runs a particle editor: one ParticleEngine whose emitters are tuned through named debug
 * variables and dragged with one 16×16 control widget per emitter. Each Update first copies the
 * debug values into the selected emitter, then handles either name entry for saving or loading, or
 * the editing keys, then moves emitters whose widgets changed and advances the engine. Emitters
 * and widgets are matched by list index, so each added emitter gets its widget at the same index.
 * Initialise must run before Update or Draw, since it creates the engine, the first emitter and
 * the variables Update reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using System;

namespace MonoProtoFramework
{
	internal class GameStateGameModeParticleTest : GameStateBase
	{
		//Test Particle system

		private ParticleEngine pengine;

		/// <summary>
		/// Index of the emitter that the debug variables edit; it also indexes controlwidgets.
		/// </summary>
		private int currentemitter = 0;

		private bool EnteringEmitterNameForSave = false;

		private bool EnteringEmitterNameForLoad = false;

		/// <summary>
		/// Shared by save and load, and never cleared after Enter, so the previous name is the
		/// starting text of the next entry.
		/// </summary>
		private string emitternametosave = "";

		private List<GUI2DControlWidget> controlwidgets;

		public override void Initialise(BaseGame game)
		{
			pengine = new ParticleEngine();


			pengine.AddEmitter();

			pengine.Emitters[0].ToggleDebugInfo(true);

			pengine.SetParticleEditMode();

			// The widget's callback moves emitter 0 to the point the widget reports.
			controlwidgets = new List<GUI2DControlWidget>()
			{
				new GUI2DControlWidget(new Rectangle((int)pengine.Emitters[0].LocationX, (int)pengine.Emitters[0].LocationY, 16, 16), (value) => pengine.Emitters[0].Location = value.ToVector2())
			};

			// Variables are looked up by these names in SyncVariable and UpdateVariable below, so
			// the strings must match exactly.
			BaseGame.debugmanager.AddVariable("Frequency", new IntVariable(1, 1, 100, 1, "Frequency:{0}"));
			BaseGame.debugmanager.AddVariable("Decay Rate", new FloatVariable(1f / 30f, 1E-06f, 0.1f, 0.02f, 7, "Decay Rate:{0}"));
			BaseGame.debugmanager.AddVariable("Lifespan", new IntVariable(-1, -1, 1000000, 1, "Lifespan:{0}"));
			BaseGame.debugmanager.AddVariable("Particle Lifespan", new IntVariable(-1, -1, 3000, 1, "Particle Lifespan:{0}"));
			BaseGame.debugmanager.AddVariable("Speed", new IntVariable(50, 1, 10000, 10, "Speed:{0}"));
			BaseGame.debugmanager.AddVariable("Angle", new IntVariable(0, 0, 360, 1, "Angle:{0}"));
			BaseGame.debugmanager.AddVariable("AngleVariation", new IntVariable(0, 0, 180, 1, "Angle variation:{0}"));
		}

		public override void Update(GameTime gameTime, BaseGame game)
		{
			// Runs every frame, so the variable values overwrite the selected emitter's settings.
			// Anything that replaces or switches the emitter must push its values into the
			// variables first, as the load and bracket branches do.
			pengine.Emitters[currentemitter].Frequency = BaseGame.debugmanager.SyncVariable("Frequency", pengine.Emitters[currentemitter].Frequency);

			pengine.Emitters[currentemitter].DecayRate = BaseGame.debugmanager.SyncVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);

			pengine.Emitters[currentemitter].ParticleLifespan = BaseGame.debugmanager.SyncVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);
			pengine.Emitters[currentemitter].Speed = BaseGame.debugmanager.SyncVariable("Speed", pengine.Emitters[currentemitter].Speed);
			pengine.Emitters[currentemitter].Angle = BaseGame.debugmanager.SyncVariable("Angle", pengine.Emitters[currentemitter].Angle);
			pengine.Emitters[currentemitter].AngleVariation = BaseGame.debugmanager.SyncVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);



			// The editing keys sit in the else branch, so while a name is being typed, S, L, N or
			// E don't trigger their actions.
			if (EnteringEmitterNameForSave || EnteringEmitterNameForLoad)
			{
				bool enterpressed = false;
				emitternametosave = BaseGame.CheckForTextInput(emitternametosave, out enterpressed, false);

				if (BaseGame.WasKeyPressed_Old(Keys.Enter))
				{
					if (EnteringEmitterNameForSave)
					{
						EnteringEmitterNameForSave = false;
						pengine.Emitters[currentemitter].SaveEmitter(emitternametosave);
					}
					else
					{
						EnteringEmitterNameForLoad = false;

						ParticleEmitter loaded = ParticleEmitter.LoadEmitter(emitternametosave);

						// A null result keeps the current emitter; name entry has already ended
						// either way.
						if (loaded != null)
						{
							pengine.Emitters[currentemitter] = loaded;

							BaseGame.debugmanager.UpdateVariable("Frequency", pengine.Emitters[currentemitter].Frequency);

							BaseGame.debugmanager.UpdateVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);

							BaseGame.debugmanager.UpdateVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);

							BaseGame.debugmanager.UpdateVariable("Speed", pengine.Emitters[currentemitter].Speed);

							BaseGame.debugmanager.UpdateVariable("Angle", pengine.Emitters[currentemitter].Angle);

							BaseGame.debugmanager.UpdateVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);

							// The loaded emitter takes its position from the selected widget, so
							// it appears where that handle sits.
							pengine.Emitters[currentemitter].LocationX = controlwidgets[currentemitter].XValue;
							pengine.Emitters[currentemitter].LocationY = controlwidgets[currentemitter].YValue;
						}
					}
				}
			}
			else
			{
				if (BaseGame.WasKeyPressed_Old(Keys.N))
				{
					Console.WriteLine("Adding particles");
					pengine.AddParticles();
				}

				if (BaseGame.WasKeyPressed_Old(Keys.E))
				{
					Console.WriteLine("Adding Emitters");
					pengine.AddEmitter();

					// Copying the index into a local fixes which emitter this widget's callback
					// moves.
					var lastemitter = pengine.Emitters.Count - 1;
					controlwidgets.Add(new GUI2DControlWidget(new Rectangle((int)pengine.Emitters[lastemitter].LocationX, (int)pengine.Emitters[lastemitter].LocationY, 16, 16), (value) => pengine.Emitters[lastemitter].Location = value.ToVector2()));
				}

				if (BaseGame.WasKeyPressed_Old(Keys.S))
				{
					EnteringEmitterNameForSave = true;
				}

				if (BaseGame.WasKeyPressed_Old(Keys.L))
				{
					EnteringEmitterNameForLoad = true;
				}

				// ] steps back and [ steps forward through the emitters, wrapping at both ends;
				// with 3 emitters, ] from 0 selects 2.
				if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
				{
					currentemitter--;

					if (currentemitter < 0)
						currentemitter = pengine.Emitters.Count - 1;

					// Pushing the newly selected emitter's values keeps the next frame's sync from
					// copying the previous emitter's settings onto it.
					BaseGame.debugmanager.UpdateVariable("Frequency", pengine.Emitters[currentemitter].Frequency);

					BaseGame.debugmanager.UpdateVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);

					BaseGame.debugmanager.UpdateVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);

					BaseGame.debugmanager.UpdateVariable("Speed", pengine.Emitters[currentemitter].Speed);

					BaseGame.debugmanager.UpdateVariable("Angle", pengine.Emitters[currentemitter].Angle);

					BaseGame.debugmanager.UpdateVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);

				}

				if (BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
				{
					currentemitter++;

					if (currentemitter > pengine.Emitters.Count - 1)
						currentemitter = 0;

					BaseGame.debugmanager.UpdateVariable("Frequency", pengine.Emitters[currentemitter].Frequency);

					BaseGame.debugmanager.UpdateVariable("Decay Rate", pengine.Emitters[currentemitter].DecayRate);

					BaseGame.debugmanager.UpdateVariable("Particle Lifespan", pengine.Emitters[currentemitter].ParticleLifespan);

					BaseGame.debugmanager.UpdateVariable("Speed", pengine.Emitters[currentemitter].Speed);

					BaseGame.debugmanager.UpdateVariable("Angle", pengine.Emitters[currentemitter].Angle);

					BaseGame.debugmanager.UpdateVariable("AngleVariation", pengine.Emitters[currentemitter].AngleVariation);

				}

				
			}
			// Emitters are repositioned only when their widget reports a likely change, reading
			// the widget at the same index.
			for (int i = 0; i < controlwidgets.Count; i++)
			{
				controlwidgets[i].Update();
				if (controlwidgets[i].ValueUpdateLikely)
				{
					pengine.Emitters[i].LocationX = controlwidgets[i].XValue;
					pengine.Emitters[i].LocationY = controlwidgets[i].YValue;
				}
					
			}

			pengine.Update(gameTime);

			
		}

		public override void UpdateDebug(GameTime gameTime)
		{

		}

		public override void Draw(GameTime gameTime, BaseGame game)
		{
			pengine.Draw(game, true);

			for (int i = 0; i < controlwidgets.Count; i++)
			{
				controlwidgets[i].Draw(game, TextStyleEnum.BODY);
			}

			if (EnteringEmitterNameForSave || EnteringEmitterNameForLoad)
			{
				// The prompt is drawn twice, the second copy one pixel right and down in the
				// contrast style.
				game.DrawStyledString("Enter Emitter Name-->   " + emitternametosave, new Vector2(350, 500), TextStyleEnum.EDITOR_BODY, TextAlignment.Default);
				game.DrawStyledString("Enter Emitter Name-->   " + emitternametosave, new Vector2(351, 501), TextStyleEnum.EDITOR_BODY_CONTRAST, TextAlignment.Default);
			}
				
		}
	}
}
