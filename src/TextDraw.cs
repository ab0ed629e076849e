/*
 * Draws single characters as sprite frames from font sprite sheets through two lookups: convert
 * maps a character string to a sprite name and sprites maps that name to its SpriteFrame. The
 * static constructor fills convert from a fixed table of symbols, then gives each keyboard key and
 * gamepad button its own generated character code, then registers every sprite from a sheet whose
 * name starts with Font under its own name. Callers embed codes from GetKeyCode, GetButtonCode or
 * the click fields in text; Draw and CharacterWidth resolve them and raise a banner on a miss
 * instead of throwing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.NewSprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MonoProtoFramework
{
	public class TextDraw
	{
		/// <summary>
		/// Character codes for mouse and unknown-input glyphs; key codes run upward from
		/// KEY_START_CODE and button codes from GAMEPAD_START_CODE, one per enum value.
		/// </summary>
		private const int LEFTCLICK_CODE = 9772;
		private const int MIDDLECLICK_CODE = 9773;
		private const int RIGHTCLICK_CODE = 9774;
		private const int KEY_UNKNOWN_CODE = 9775;
		private const int KEY_START_CODE = 9776;
		private const int GAMEPAD_UNKNOWN_CODE = 10000;
		private const int GAMEPAD_START_CODE = 10001;


		/// <summary>
		/// Sprite name to frame, filled only from Font sheets; of duplicate names the first is
		/// kept.
		/// </summary>
		private static Dictionary<string, SpriteFrame> sprites = new Dictionary<string, SpriteFrame>();
		private static Dictionary<string, string> convert;

		private static readonly string KEY_UNKNOWN;
		public static readonly string LEFTCLICK, MIDDLECLICK, RIGHTCLICK, GAMEPAD_UNKNOWN;

		private static Dictionary<Keys, string> keyToStringCode;
		private static Dictionary<Buttons, string> buttonToStringCode;

		public const int SPACING = 4;

		public static Point TextureDimensions { get; private set; }

		/// <summary>
		/// Characters reported by AlwaysWhite; the constructor appends the A, B, X and Y button
		/// codes.
		/// </summary>
		private static List<string> alwaysWhite = new List<string>()
		{
			"☎",
			"★",
			"☆",
			"☇",
			"☈",
			"☉",
			"☊",
		};

		static TextDraw()
		{
			convert = new Dictionary<string, string>()
			{
				{"&", "ampersand"},
				{"'", "apostrophe"},
				{"*", "asterisk"},
				{"`", "backtick"},
				{":", "colon"},
				{",", "comma"},
				{"=", "equals"},
				{"!", "exclamation"},
				{"/", "forwardslash"},
				{".", "fullstop"},
				{">", "greaterthan"},
				{"-", "hyphen"},
				{"(", "leftbracket"},
				{"<", "lessthan"},
				{"%", "percent"},
				{"#", "hash"},
				{"+", "plus"},
				{"?", "questionmark"},
				{")", "rightbracket"},
				{";", "semicolon"},
				{" ", "space"},
				{"\"", "speechmark"},
				{"~", "tilde"},
				{"_", "underscore"},
				{"•", "bullet"},
				{"‰", "globe"},
				{"☏", "check"},
				{"☎", "brass"},
				{"☐", "checkbox"},
				{"☑", "checkbox_checked"},
				{"☌", "padlock"},
				{"☍", "unknown"},
				{"▲", "up"},
				{"►", "right"},
				{"▼", "down"},
				{"◄", "left"},
				{"◅", "icon_placeholder"},
				{"★", "star"},
				{"☆", "s1"},
				{"☇", "s2"},
				{"☈", "s3"},
				{"☉", "s4"},
				{"☊", "s5"},
				{"☒", "button_A"},
				{"☓", "button_B"},
				{"☔", "button_X"},
				{"☕", "button_Y"},
				{"☖", "button_LeftShoulder"},
				{"☗", "button_RightShoulder"},
				{"☘", "button_LeftTrigger"},
				{"☙", "button_RightTrigger"},
				{"☚", "button_Start"},
				{"☛", "button_Back"},
				{"☜", "button_DPadUp"},
				{"☝", "button_DPadRight"},
				{"☞", "button_DPadDown"},
				{"☟", "button_DPadLeft"},
				{"☠", "button_LeftThumbstickUp"},
				{"☡", "button_LeftThumbstickRight"},
				{"☢", "button_LeftThumbstickDown"},
				{"☣", "button_LeftThumbstickLeft"},
				{"☤", "button_RightThumbstickUp"},
				{"☥", "button_RightThumbstickRight"},
				{"☦", "button_RightThumbstickDown"},
				{"☧", "button_RightThumbstickLeft"},
			};

			KEY_UNKNOWN = Convert.ToChar(KEY_UNKNOWN_CODE).ToString();
			keyToStringCode = new Dictionary<Keys, string>();
			var keys = Enum.GetValues(typeof(Keys));
			foreach (var key in keys)
			{
				// Codes are consecutive by insertion count: the first key from Enum.GetValues gets
				// KEY_START_CODE, the next one more, and so on.
				var stringKeyCode = Convert.ToChar(KEY_START_CODE + keyToStringCode.Count).ToString();
				var keyName = "key_" + key.ToString();
				keyToStringCode.Add((Keys)key, stringKeyCode);
				// Keys without a sprite in Font/Keyboard still get a code but draw the key_Unknown
				// sprite.
				if (SpriteSheets.HasSpriteFrame("Font/Keyboard", keyName))
					convert.Add(stringKeyCode, keyName);
				else
					convert.Add(stringKeyCode, "key_Unknown");
			}

			LEFTCLICK = Convert.ToChar(LEFTCLICK_CODE).ToString();
			MIDDLECLICK = Convert.ToChar(MIDDLECLICK_CODE).ToString();
			RIGHTCLICK = Convert.ToChar(RIGHTCLICK_CODE).ToString();
			GAMEPAD_UNKNOWN = Convert.ToChar(GAMEPAD_UNKNOWN_CODE).ToString();
			convert.Add(KEY_UNKNOWN, "key_Unknown");
			convert.Add(LEFTCLICK, "mouse_left");
			convert.Add(MIDDLECLICK, "mouse_middle");
			convert.Add(RIGHTCLICK, "mouse_right");
			convert.Add(GAMEPAD_UNKNOWN, "button_Unknown");

			buttonToStringCode = new Dictionary<Buttons, string>();
			var buttons = Enum.GetValues(typeof(Buttons));
			foreach (Buttons button in buttons)
			{
				var stringButtonCode = Convert.ToChar(GAMEPAD_START_CODE + buttonToStringCode.Count).ToString();
				buttonToStringCode.Add(button, stringButtonCode);
				// Unlike keys, buttons map to button_ names without checking that the sprite
				// exists; a missing one surfaces as a banner in Draw.
				convert.Add(stringButtonCode, "button_" + button.ToString());

				//Mark face buttons as always white
				if (button == Buttons.A || button == Buttons.B || button == Buttons.X || button == Buttons.Y)
					alwaysWhite.Add(stringButtonCode);
			}

			foreach (var spl in SpriteSheets.SpritesByName)
			{
				if (spl.Key.StartsWith("Font"))
				{
					foreach (var sprite in spl.Value)
					{
						// Overwritten for every font sprite, so it ends as the texture size of the
						// last one enumerated.
						TextureDimensions = sprite.Value.Texture.Bounds.Size;
						if (sprites.ContainsKey(sprite.Key))
							BaseGame.AddBanner("Tried to add duplicate character sprite: " + sprite.Key, Color.Red);
						else
						{
							sprites.Add(sprite.Key, sprite.Value);
							// A sprite name also maps to itself, so text can name a sprite
							// directly; the check avoids Dictionary.Add throwing on a duplicate.
							if (!convert.ContainsKey(sprite.Key))
								convert.Add(sprite.Key, sprite.Key);
							else
								BaseGame.AddBanner("Tried to add duplicate character convert: " + sprite.Key, Color.Red);
						}
					}
				}
			}

			// fix certain sprites which have wrong origin
			sprites[convert["☆"]].Origin = new Vector2(0, 3);
			sprites[convert["☇"]].Origin = new Vector2(0, 3);
			sprites[convert["☈"]].Origin = new Vector2(0, 3);
			sprites[convert["☉"]].Origin = new Vector2(0, 3);
			sprites[convert["☊"]].Origin = new Vector2(0, 3);
		}

		public static string GetKeyCode(Keys key)
		{
			// Keys with no generated code fall back to KEY_UNKNOWN, which draws key_Unknown.
			if (keyToStringCode.ContainsKey(key))
				return keyToStringCode[key];
			else
				return KEY_UNKNOWN;
		}

		public static string GetButtonCode(Buttons button)
		{
			if (buttonToStringCode.ContainsKey(button))
				return buttonToStringCode[button];
			else
				return GAMEPAD_UNKNOWN;
		}


		public static bool AlwaysWhite(string character)
		{
			return alwaysWhite.Contains(character);
		}

		public static bool HasBoldCharacter(string character)
		{
			// Always false: no character reports a bold variant.
			return false;
		}

		public static bool HasCharacter(string character)
		{
			return convert.ContainsKey(character);
		}

		public static int CharacterWidth(string character)
		{
			if (convert.ContainsKey(character))
			{
				// Width subtracts SPACING from the frame's source width, e.g. 10 becomes 6; on a
				// miss the result is 0.
				if (sprites.ContainsKey(convert[character]))
					return sprites[convert[character]].SourceSize.X - SPACING;
				BaseGame.AddBanner(string.Format("Missing sprite character: {0}", (int)character[0]));
			}
			BaseGame.AddBanner(string.Format("Missing text draw character: {0}", (int)character[0]));
			return 0;
		}

		public static int CharacterHeight(string character)
		{
			// Every character reports 12, whatever its sprite.
			return 12;
		}

		public static void Draw(string character, Vector2 position, Color color, SpriteBatch sb)
		{
			if (convert.ContainsKey(character))
			{
				if (sprites.ContainsKey(convert[character]))
				{
					var sprite = sprites[convert[character]];
					// Origin is subtracted here and zero is passed to Draw, so the origin (0,3)
					// set on the star sprites lifts them 3 pixels.
					sprite.Draw(position - sprite.Origin, sb, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None);
				}
				else
					BaseGame.AddBanner(string.Format("Missing sprite character: {0}", (int)character[0]));
			}

			else
				BaseGame.AddBanner(string.Format("Missing text draw character: {0}", (int)character[0]));
		}
	}
}
