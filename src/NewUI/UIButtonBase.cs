/*
 * A clickable UI element drawn one of two ways: a nine-slice panel with a centred text label, or a
 * set of named sprites with optional gamepad variants. Both constructors attach a pressable
 * feature whose Clicked event runs Activate and the up-click sound, and whose state changes
 * trigger the down-click sound. Each update picks the visuals from the pressable state and
 * disabled flag: sprite mode swaps the sprite, while nine-slice mode switches the panel type and
 * shifts the label. In nine-slice mode the height follows the label's rendered height. Gamepad
 * sprites and an extra label apply when the last input came from a controller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace MonoProtoFramework.NewUI
{
	public abstract class UIButtonBase : UIElementBase
	{
		public UIFeature_Pressable Pressable { get; private set; }
		public bool Sound { get; set; } = true;
		public bool TutorialFlash { get; set; }
		public bool GeneralFlash { get; set; }
		protected UINineSliceBase NineSlice { get; private set; }
		public SpriteEffects SpriteEffect { set => sprite.Sprite.SpriteEffect = value; }

		UILabel label, gamepadLabel;
		Point gamepadLabelOffset, gamepadLabelOffsetPressed;

		bool inGamepadMode;
		string spriteGroup;
		string normalSprite, hoverSprite, pressedSprite, disabledSprite;
		string normalSpriteGamepad, hoverSpriteGamepad, pressedSpriteGamepad, disabledSpriteGamepad;
		/// <summary>
		/// Each of these four falls back to the mouse sprite when no gamepad variant has been set
		/// (null), even if a controller was used last.
		/// </summary>
		string NormalSprite => BaseGame.LastUsedController && normalSpriteGamepad != null ? normalSpriteGamepad : normalSprite;
		string HoverSprite => BaseGame.LastUsedController && hoverSpriteGamepad != null ? hoverSpriteGamepad : hoverSprite;
		string PressedSprite => BaseGame.LastUsedController && pressedSpriteGamepad != null ? pressedSpriteGamepad : pressedSprite;
		string DisabledSprite => BaseGame.LastUsedController && disabledSpriteGamepad != null ? disabledSpriteGamepad : disabledSprite;

		UISprite sprite;
		int nineSliceEnumNeutral, nineSliceEnumHover, nineSliceEnumPress;
		bool pressAndHold;

		public event Action DownPress;

		protected abstract void PlayDownClickSound();
		protected abstract void PlayUpClickSound();

		/// <summary>
		/// Nine-slice mode: spriteGroup and sprite stay null, which is what sends StateChanged down
		/// its nine-slice branch and skips the flash copying.
		/// </summary>
		public UIButtonBase(UIElementBase parent, Point position, int width,
			string text, UINineSliceBase nineSlice, int nineSliceEnumHover, int nineSliceEnumPress, int height = 32, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.IfSelfSelected, bool pressAndHold = false, UIManagerBase.Actions? overrideAction = null, Buttons? overrideButton = null) :
			base(parent, new Rectangle(position, new Point(width, height)), true)
		{
			nineSlice.SetParent(this, false);
			nineSlice.IgnoreSizeAndPosition = true;
			this.NineSlice = nineSlice;
			// The panel's type at construction is remembered as the neutral type, so Normal state
			// restores it later.
			this.nineSliceEnumNeutral = nineSlice.TypeId;
			this.nineSliceEnumHover = nineSliceEnumHover;
			this.nineSliceEnumPress = nineSliceEnumPress;

			// The label is 32 pixels narrower than the button, so a 200-wide button gets a
			// 168-wide label.
			label = new UILabel(this, text, new Rectangle(0, 2, Offset.Width - 32, 0), UILabel.TextHAlignments.Centre, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.ON_PAPER)
			{ HAlign = HAligns.Middle, VAlign = VAligns.Top, LineHeight = 16 };

			this.pressAndHold = pressAndHold;

			AddFeature(overrideAction, overrideButton, activeMode);

			// Height is sized from the label before the first update and position pass run.
			UpdateHeight();

			Update(game);
			UpdatePosition(false);
		}

		/// <summary>
		/// Sprite mode: NineSlice and label stay null, so UpdateHeight does nothing and the height
		/// comes only from rect.
		/// </summary>
		public UIButtonBase(UIElementBase parent, Rectangle rect,
			string spriteGroup, string normalSprite, string hoverSprite, string pressedSprite, string disabledSprite,
			UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.IfSelfSelected, bool pressAndHold = false, UIManagerBase.Actions? overrideAction = null, Buttons? overrideButton = null) :
			base(parent, rect, true)
		{
			this.spriteGroup = spriteGroup;
			this.normalSprite = normalSprite;
			this.hoverSprite = hoverSprite;
			this.pressedSprite = pressedSprite;
			// A null or empty disabled sprite reuses the normal sprite.
			this.disabledSprite = disabledSprite == null || disabledSprite == "" ? normalSprite : disabledSprite;

			this.pressAndHold = pressAndHold;

			sprite = new UISprite(this, spriteGroup, normalSprite);

			AddFeature(overrideAction, overrideButton, activeMode);
		}

		/// <summary>
		/// Both branches build the same feature and differ only in whether a gamepad button is
		/// passed; a missing action defaults to Accept.
		/// </summary>
		void AddFeature(UIManagerBase.Actions? overrideAction = null, Buttons? overrideButton = null, UIFeature_Pressable.ActiveModes activeMode = UIFeature_Pressable.ActiveModes.IfSelfSelected)
		{
			if (overrideButton != null)
			{
				Pressable = AddFeature(new UIFeature_Pressable(this, overrideAction ?? UIManagerBase.Actions.Accept, overrideButton.Value, UIFeature_Pressable.MouseClicks.Left, activeMode, pressAndHold)) as UIFeature_Pressable;
			}
			else Pressable = AddFeature(new UIFeature_Pressable(this, overrideAction ?? UIManagerBase.Actions.Accept, null, UIFeature_Pressable.MouseClicks.Left, activeMode, pressAndHold)) as UIFeature_Pressable;

			// Activate is subscribed before the up-click sound, so it runs first on each click.
			Pressable.Clicked += Activate;
			Pressable.Clicked += PlayUpClickSound;
			Pressable.StateChanged += TestDownClick;
		}

		void TestDownClick()
		{
			// Plays on every state change into Press, whether the press came from mouse, button or
			// OverridePress.
			if (Pressable.State == UIFeature_Pressable.States.Press)
			{
				PlayDownClickSound();
			}
		}

		public void SetLabelText(string text)
		{
			label.SetText(text);
		}

		public string GetLabelText()
		{
			return label.RawText;
		}

		/// <summary>
		/// Takes effect on the next StateChanged call. Unlike the constructor, a null disabled
		/// sprite is stored as given.
		/// </summary>
		public void SetSprites(string group, string neutral, string hover, string pressed, string disabled)
		{
			spriteGroup = group;
			this.normalSprite = neutral;
			this.hoverSprite = hover;
			this.pressedSprite = pressed;
			this.disabledSprite = disabled;
		}

		public void SetGamepadSprites(string group, string neutral, string hover, string pressed, string disabled, string gamepadText = null, Point? gamepadTextOffset = null, Point? gamepadTextOffsetPressed = null)
		{
			// Gamepad and mouse sprites share one group, so this replaces the group for both.
			spriteGroup = group;
			normalSpriteGamepad = neutral;
			hoverSpriteGamepad = hover;
			pressedSpriteGamepad = pressed;
			disabledSpriteGamepad = disabled;

			if (gamepadText != null)
			{
				// The gamepad label is created once; later calls only change its text.
				if (gamepadLabel == null)
					gamepadLabel = new UILabel(this, gamepadText, gamepadTextOffset.HasValue ? gamepadTextOffset.Value : Point.Zero,
						UILabel.TextHAlignments.Centre, UILabel.TextVAlignments.Top, int.MaxValue, UILabel.WriteStyles.None, TextStyleEnum.ON_PAPER_DARK).Align(Aligns.MM) as UILabel;
				else gamepadLabel.SetText(gamepadText);
			}

			// Offsets change only when a normal offset is passed; the pressed offset then defaults
			// to it.
			if (gamepadTextOffset != null)
			{
				gamepadLabelOffset = gamepadTextOffset.Value;
				gamepadLabelOffsetPressed = gamepadTextOffsetPressed != null ? gamepadTextOffsetPressed.Value : gamepadTextOffset.Value;
			}
		}

		public void OverridePress()
		{
			Pressable?.OverridePress();
		}

		protected override void DisabledUpdate()
		{
			// Keeps the disabled sprite showing while the element is disabled.
			StateChanged();
			UpdateHeight();

			if (sprite != null)
			{
				sprite.TutorialFlash = TutorialFlash;
				sprite.GeneralFlash = GeneralFlash;
			}
		}

		protected override void Update()
		{
			if (inGamepadMode != BaseGame.LastUsedController)
			{
				inGamepadMode = BaseGame.LastUsedController;
			}

			if (gamepadLabel != null)
			{
				gamepadLabel.Visible = BaseGame.LastUsedController;
				// The gamepad label moves to its pressed offset while the button is held down.
				gamepadLabel.Offset.Location = Pressable.State == UIFeature_Pressable.States.Press ? gamepadLabelOffsetPressed : gamepadLabelOffset;
			}

			UpdateHeight();
			// Runs every update, so DownPress fires again on each update while the state stays
			// Press.
			StateChanged();

			if (sprite != null)
			{
				sprite.TutorialFlash = TutorialFlash;
				sprite.GeneralFlash = GeneralFlash;
			}
		}

		void UpdateHeight()
		{
			if (NineSlice != null)
			{
				// Height is the label height plus 16, but never below 32: a 40-pixel label gives
				// 56, and a 10-pixel label gives 32.
				NineSlice.Offset.Height = Math.Max(32, label.RenderedHeight + 16);
				Offset.Height = NineSlice.Offset.Height;
			}
		}

		void StateChanged()
		{
			// A non-null sprite group selects sprite mode; otherwise the nine-slice branch is
			// used.
			if (spriteGroup != null)
			{
				if (Pressable != null)
				{
					if (Disabled == DisabledValues.Disabled)
					{
						sprite.SetSprite(spriteGroup, DisabledSprite);
					}
					else
					{
						switch (Pressable.State)
						{
							case UIFeature_Pressable.States.Normal:
								sprite.SetSprite(spriteGroup, NormalSprite);
								break;
							case UIFeature_Pressable.States.Hover:
								sprite.SetSprite(spriteGroup, HoverSprite);
								break;
							case UIFeature_Pressable.States.Press:
								sprite.SetSprite(spriteGroup, PressedSprite);
								DownPress?.Invoke();
								break;
						}
					}
				}
			}
			else
			{
				// The previous offset is kept so the label is repositioned only when its offset
				// actually changes.
				Point prev = label.Offset.Location;

				switch (Pressable.State)
				{
					case UIFeature_Pressable.States.Press:
						// Pressing drops the label one pixel lower (y 8 against 7) to look pushed
						// in.
						label.Offset.Location = new Point(0, 8);
						NineSlice.SetType(nineSliceEnumPress);
						break;
					case UIFeature_Pressable.States.Hover:
						NineSlice.SetType(nineSliceEnumHover);
						label.Offset.Location = new Point(0, 7);
						break;
					case UIFeature_Pressable.States.Normal:
						NineSlice.SetType(nineSliceEnumNeutral);
						label.Offset.Location = new Point(0, 7);
						break;
				}

				if (label.Offset.Location != prev)
			       label.UpdatePosition(true);
			}
		}

		public override void PositionCursor(UIFeature_Cursor cursor)
		{
			// The cursor spans the button's bounds, one pixel shorter than its height.
			cursor.SetCursor(Position.Location.ToVector2(), new Vector2(Position.Width, Position.Height - 1));
		}
	}
}
