/*
 * Holds every adjustable on-screen UI placement as a static UIElementSetting field, stores them in
 * a text file per aspect ratio, and runs an in-game editor for them. LoadPositionData clears the
 * shared UIPositions list and has SetupNamedUIElements create a fresh instance for each eligible
 * field by reflection, indexed by field name. It then applies each file line whose first comma- or
 * pipe-separated token matches one of those names. Init builds the element dropdown and the
 * choiceLookup map from dropdown index to UIPositions index, so it must run after a load and
 * before EditUpdate or EditDrawOverlay, which both reach the selected element through that map
 * every frame. ChangeRatio switches the file and reloads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonoProtoFramework.GUI
{
	/// <summary>
	/// Each load replaces the object in every reflected field with a new instance. Code that caches
	/// one of these objects across a reload or ratio change keeps an old object that no longer
	/// receives editor changes, so read the fields at the point of use.
	/// </summary>
	public static class UIPositionManager
	{
		/// <summary>
		/// The whole set is rebuilt before the file is read. An element with no line in the file
		/// keeps whatever its constructor sets. A missing file leaves every element that way and
		/// still restores and fires the callback and prints the report.
		/// </summary>
		public static void LoadPositionData()
		{
			// SetupNamedUIElements appends to UIPositions without clearing it, so this clear is
			// what stops every reload from doubling the list.
			UIPositionManager.UIPositions.Clear();
			UIPositionManager.SetupNamedUIElements();
			// The callback is detached for the duration of parsing, so anything that reads
			// MadeUIPositionEdit while lines are applied finds null. Listeners instead get a
			// single call once the whole file is in.
			Action savedEditCallback = UIPositionManager.MadeUIPositionEdit;
			UIPositionManager.MadeUIPositionEdit = null;
			// For the default ratio this is DataPath combined with "UIPosition_Ratio_16_9.txt";
			// see GetFilename.
			string path = Path.Combine(BaseGame.DataPath, UIPositionManager.GetFilename());
			// Counts matching lines, not distinct elements. Two lines with the same name are both
			// passed to ParseLine in file order and counted twice, so the count can exceed
			// NamedUIElements.Count.
			int matchedCount = 0;
			if (File.Exists(path))
			{
				using (StreamReader streamReader = new StreamReader(path))
				{
					string line;
					while ((line = streamReader.ReadLine()) != null)
					{
						// Lines are comma separated by default. Only the first token, the element
						// name, is used here.
						string[] tokens = line.Split(new char[]
						{
							','
						});
						// A line with no comma splits to one token and is re-split on '|'. For
						// example, "TimeOfDayPosition|10|20" gives tokens[0] "TimeOfDayPosition".
						// An empty line stays one empty token, which matches no field name and is
						// skipped.
						if (tokens.Length == 1)
						{
							tokens = line.Split(new char[]
							{
								'|'
							});
						}
						// A name with no matching field is skipped silently. For a match, the
						// entire raw line, name included, goes to that element's ParseLine, so
						// each element type parses its own format.
						if (UIPositionManager.NamedUIElements.ContainsKey(tokens[0]))
						{
							UIPositionManager.NamedUIElements[tokens[0]].ParseLine(line);
							matchedCount++;
						}
					}
				}
			}
			// The callback is restored and invoked once, after all lines are applied.
			UIPositionManager.MadeUIPositionEdit = savedEditCallback;
			UIPositionManager.MadeUIPositionEdit?.Invoke();
			// Reports lines applied against elements known, e.g. 250 lines matched with 260 fields
			// gives "250 of 260 parsed and found".
			Command.Print(string.Format("{0} of {1} parsed and found", matchedCount, UIPositionManager.NamedUIElements.Count));
		}

		/// <summary>
		/// Creates the settings by reflection. Fields must pass these filters: non-private, not
		/// Int32, not an array, no "Action" in the type name, and not named UIPositions. Each
		/// surviving field is filled with a new instance of its declared type, named after the
		/// field, tagged with its input usage and registered in both collections. It appends to
		/// UIPositions without clearing it, so it is only called right after LoadPositionData's
		/// clear.
		/// </summary>
		private static void SetupNamedUIElements()
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			// The dictionary is cleared here because Dictionary.Add below throws on a repeated
			// key.
			UIPositionManager.NamedUIElements.Clear();
			// Both public and non-public statics are requested. The IsPrivate test then drops only
			// private ones, so internal or protected static fields are also candidates.
			FieldInfo[] fields = typeof(UIPositionManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
			foreach (FieldInfo fieldInfo in fields)
			{
				if (fieldInfo != null && !fieldInfo.IsPrivate)
				{
					// These type-name tests exclude ForcedMode and HOTBAR_COUNT (Int32),
					// PC_HotbarIconCentres (array) and MadeUIPositionEdit (Action). None of the
					// setting types used here has "Action" in its name, so none of them is
					// excluded by this test.
					if (fieldInfo.FieldType.Name != "Int32" && !fieldInfo.FieldType.Name.Contains("[]") && !fieldInfo.FieldType.Name.Contains("Action"))
					{
						// UIPositions is a List, so it passes the type tests and is excluded by
						// name instead.
						if (!fieldInfo.Name.Equals("UIPositions"))
						{
							// Anything past the filters is created as its declared type and cast
							// to UIElementSetting. The cast throws for any other type, and
							// Activator.CreateInstance needs a public parameterless constructor.
							// Any new non-private static field here must therefore be a
							// UIElementSetting subtype with such a constructor, or fall under one
							// of the exclusions.
							UIElementSetting uielementSetting = (UIElementSetting)Activator.CreateInstance(fieldInfo.FieldType);
							fieldInfo.SetValue(null, uielementSetting);
							// The field name becomes the element's key in the saved file. Renaming
							// a field means its existing saved lines no longer match and are
							// skipped on load.
							uielementSetting.Name = fieldInfo.Name;
							// GamepadSpecific is tested first, so a field carrying both attributes
							// counts as gamepad-specific. A field with neither is Non_Specific and
							// is never skipped by the scroll-wheel filtering in EditUpdate.
							if (fieldInfo.GetCustomAttribute(typeof(GamepadSpecific)) != null)
							{
								uielementSetting.element = ElementUsage.GC_Specific;
							}
							else if (fieldInfo.GetCustomAttribute(typeof(PCSpecific)) != null)
							{
								uielementSetting.element = ElementUsage.PC_Specific;
							}
							else
							{
								uielementSetting.element = ElementUsage.Non_Specific;
							}
							// The same instance goes into both collections. Its position in
							// UIPositions, which follows the order GetFields returns, sets both
							// the line order of the saved file and the order of dropdown options.
							UIPositionManager.UIPositions.Add(uielementSetting);
							UIPositionManager.NamedUIElements.Add(fieldInfo.Name, uielementSetting);
						}
					}
				}
			}
			// Only the reflection pass is timed and printed. The hotbar assignments below are not
			// included.
			stopwatch.Stop();
			Command.Print("Reflection time " + stopwatch.Elapsed.TotalMilliseconds);
			// The array holds references, so after reflection puts new objects into the numbered
			// fields, the slots are reassigned here. Otherwise they would still point at objects
			// from the previous load. The fixed indices 0 to 9 need the array, sized by
			// HOTBAR_COUNT, to have at least ten slots.
			UIPositionManager.PC_HotbarIconCentres[0] = UIPositionManager.PC_HotbarIconCentres1;
			UIPositionManager.PC_HotbarIconCentres[1] = UIPositionManager.PC_HotbarIconCentres2;
			UIPositionManager.PC_HotbarIconCentres[2] = UIPositionManager.PC_HotbarIconCentres3;
			UIPositionManager.PC_HotbarIconCentres[3] = UIPositionManager.PC_HotbarIconCentres4;
			UIPositionManager.PC_HotbarIconCentres[4] = UIPositionManager.PC_HotbarIconCentres5;
			UIPositionManager.PC_HotbarIconCentres[5] = UIPositionManager.PC_HotbarIconCentres6;
			UIPositionManager.PC_HotbarIconCentres[6] = UIPositionManager.PC_HotbarIconCentres7;
			UIPositionManager.PC_HotbarIconCentres[7] = UIPositionManager.PC_HotbarIconCentres8;
			UIPositionManager.PC_HotbarIconCentres[8] = UIPositionManager.PC_HotbarIconCentres9;
			UIPositionManager.PC_HotbarIconCentres[9] = UIPositionManager.PC_HotbarIconCentres10;
		}

		/// <summary>
		/// Enum ToString yields the member name, so Ratio_16_9 gives "UIPosition_Ratio_16_9.txt".
		/// Each ratio reads and writes its own file.
		/// </summary>
		private static string GetFilename()
		{
			return "UIPosition_" + UIPositionManager.CurrentRatio.ToString() + ".txt";
		}

		/// <summary>
		/// Registers an element under any chosen name, the same way the reflection pass does. The
		/// new() constraint guarantees the parameterless constructor. Dictionary.Add throws on a
		/// name already present, and by then the element has already been appended to UIPositions.
		/// The caller's variable receives the instance through the out parameter.
		/// </summary>
		private static void AddElement<T>(out T inElement, string name, ElementUsage type) where T : UIElementSetting, new()
		{
			inElement = Activator.CreateInstance<T>();
			inElement.element = type;
			inElement.Name = name;
			UIPositionManager.UIPositions.Add(inElement);
			UIPositionManager.NamedUIElements.Add(name, inElement);
		}

		/// <summary>
		/// Overwrites the current ratio's file with one ToString line per element in UIPositions
		/// order, including elements that had no line when loaded. For LoadPositionData to match a
		/// line again, the element's ToString must begin with its Name followed by ',' or '|'.
		/// </summary>
		public static void SavePositionData()
		{
			string path = Path.Combine(BaseGame.DataPath, UIPositionManager.GetFilename());
			using (StreamWriter streamWriter = new StreamWriter(path))
			{
				foreach (UIElementSetting uielementSetting in UIPositionManager.UIPositions)
				{
					streamWriter.WriteLine(uielementSetting.ToString());
				}
			}
		}

		/// <summary>
		/// Runs the editor's per-frame input. While a name is being typed, only the text box is
		/// updated. Otherwise this handles sprite-picker results, the forced input mode, dropdown
		/// and element editing, Ctrl+click selection, scroll-wheel stepping and the hotkeys, in
		/// that order.
		/// </summary>
		public static void EditUpdate()
		{
			// Set every frame the editor runs, so the cursor stays visible regardless of what the
			// game last requested.
			BaseGame.ShowMouseCursor_MaybeRedundant = true;
			// During text entry every other editor input is ignored, including the dropdown, so
			// the selected element cannot change before the text is written back.
			if (UIPositionManager.enteringName)
			{
				UIPositionManager.enterName.Update();
				// Once the text box reports ReadyToGo, entry mode ends and the typed text goes to
				// the current element. Only UIElementText and UIElementControlHint take text; for
				// any other type the result is dropped.
				if (UIPositionManager.enterName.ReadyToGo)
				{
					UIPositionManager.enteringName = false;
					UIElementText uielementText;
					if ((uielementText = (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit] as UIElementText)) != null)
					{
						uielementText.Text = UIPositionManager.enterName.currentName;
						return;
					}
					UIElementControlHint uielementControlHint;
					if ((uielementControlHint = (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit] as UIElementControlHint)) != null)
					{
						uielementControlHint.Text = UIPositionManager.enterName.currentName;
						return;
					}
				}
			}
			else
			{
				// This branch consumes the sprite picker's result: the selected index and the
				// expanded flag are copied into a sprite setting. The flag is cleared whatever the
				// element type, so the result is applied at most once.
				if (BaseGame.returningFromEditorMode)
				{
					UIElementSpriteSetting uielementSpriteSetting;
					if ((uielementSpriteSetting = (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit] as UIElementSpriteSetting)) != null)
					{
						uielementSpriteSetting.spriteIdx = BaseGame.spriteListEditor.GetSelectedSpriteIndex();
						uielementSpriteSetting.isExpanded = BaseGame.spriteListEditor.IsExpandedSpriteMode();
					}
					BaseGame.returningFromEditorMode = false;
				}
				// ForcedMode overrides LastUsedController on every frame of editing. A value of 1
				// selects keyboard and mouse; 0 or any other value selects the controller.
				// Skipping and element previews therefore follow the forced mode, not the device
				// actually in use.
				if (UIPositionManager.ForcedMode == 1)
				{
					BaseGame.LastUsedController = false;
				}
				else
				{
					BaseGame.LastUsedController = true;
				}
				// The dropdown is updated first so that, while the mouse is using it, the selected
				// element gets no edit input and Ctrl+click does not reselect.
				UIPositionManager.ElementDropdown.Update();
				if (!UIPositionManager.ElementDropdown.IsMouseInUse())
				{
					// Holding Ctrl suspends element-specific editing, so Ctrl+click, Ctrl+S and
					// Ctrl+Z do not also act on the selected element.
					if (!BaseGame.IsCtrlDown(false))
					{
						UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].EditUpdateElementSpecifics();
					}
					if (BaseGame.IsCtrlDown(false) && BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						// Ctrl+click selects the first filtered element, in dropdown order, whose
						// area contains the mouse, so among overlapping elements the earlier one
						// wins. i is a dropdown index, which is what the CurrentPositionToEdit
						// setter expects.
						for (int i = 0; i < UIPositionManager.choiceLookup.Count; i++)
						{
							if (UIPositionManager.UIPositions[UIPositionManager.choiceLookup[i]].IsMouseInPosition())
							{
								UIPositionManager.CurrentPositionToEdit = i;
								break;
							}
						}
					}
				}
				// A positive wheel difference steps down the list. The loop then keeps stepping
				// past elements meant only for the other input mode. For example, with ForcedMode
				// 1 (keyboard and mouse), GC_Specific options are skipped.
				if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
				{
					UIPositionManager.MoveDownList();
					int steps = 0;
					// steps caps the loop at OptionCount extra moves. If every filtered option
					// belongs to the other mode, selection stops after about one full lap instead
					// of looping forever.
					while (steps++ < UIPositionManager.ElementDropdown.OptionCount && ((UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].element == ElementUsage.PC_Specific && BaseGame.LastUsedController) || (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].element == ElementUsage.GC_Specific && !BaseGame.LastUsedController)))
					{
						UIPositionManager.MoveDownList();
					}
				}
				// Mirror of the branch above: a negative difference steps up the list with the
				// same skipping and the same cap.
				if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
				{
					UIPositionManager.MoveUpList();
					int steps = 0;
					while (steps++ < UIPositionManager.ElementDropdown.OptionCount && ((UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].element == ElementUsage.PC_Specific && BaseGame.LastUsedController) || (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].element == ElementUsage.GC_Specific && !BaseGame.LastUsedController)))
					{
						UIPositionManager.MoveUpList();
					}
				}
				// F2 acts according to the selected element's type. Text and control-hint elements
				// open the name box pre-filled with their current text. Sprite settings open the
				// sprite picker. Other types ignore the key.
				if (BaseGame.WasKeyPressed_Old(Keys.F2, false))
				{
					UIElementText uielementText;
					if ((uielementText = (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit] as UIElementText)) != null)
					{
						UIPositionManager.enteringName = true;
						UIPositionManager.enterName.EnterMode(uielementText.Text);
					}
					else
					{
						UIElementControlHint uielementControlHint;
						if ((uielementControlHint = (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit] as UIElementControlHint)) != null)
						{
							UIPositionManager.enteringName = true;
							UIPositionManager.enterName.EnterMode(uielementControlHint.Text);
						}
						else
						{
							UIElementSpriteSetting uielementSpriteSetting;
							if ((uielementSpriteSetting = (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit] as UIElementSpriteSetting)) != null)
							{
								// The picker's choice returns to this element through the
								// returningFromEditorMode branch near the top of the edit path.
								BaseGame.ToggleSpriteListEditorMode();
								// An expanded sprite opens the picker on the generated sprites;
								// otherwise on the hand-made ones. The current index is preselected.
								BaseGame.spriteListEditor.Setup((!uielementSpriteSetting.isExpanded) ? SpriteSelectionMode.HAND_CREATED : SpriteSelectionMode.GENERATED, true, uielementSpriteSetting.spriteIdx, "Choose sprite for " + uielementSpriteSetting.Name);
							}
						}
					}
				}
				// Toggles between 0 and 1; any other stored value becomes 0.
				if (BaseGame.WasKeyPressed_Old(Keys.F4, false))
				{
					UIPositionManager.ForcedMode = ((UIPositionManager.ForcedMode != 0) ? 0 : 1);
				}
				// Toggles the labels that EditDrawOverlay draws for every filtered option.
				if (BaseGame.WasKeyPressed_Old(Keys.F5, false))
				{
					UIPositionManager.ShowOptions = !UIPositionManager.ShowOptions;
				}
				// Ctrl+S writes the current ratio's file. The banner is queued before the write
				// happens.
				if (BaseGame.WasKeyPressed_Old(Keys.S, false) && BaseGame.IsCtrlDown(false))
				{
					BaseGame.AddBanner("Saved positions");
					UIPositionManager.SavePositionData();
				}
				// Ctrl+Z rebuilds every element from the saved file, discarding unsaved edits, and
				// fires MadeUIPositionEdit once through LoadPositionData. The dropdown and
				// choiceLookup are not rebuilt.
				if (BaseGame.WasKeyPressed_Old(Keys.Z, false) && BaseGame.IsCtrlDown(false))
				{
					BaseGame.AddBanner("Undone any changes since last save");
					UIPositionManager.LoadPositionData();
				}
				// On the frame M goes down, the measuring rectangle is anchored at the mouse and
				// the method returns, so its size first updates on the next frame.
				if (BaseGame.IsKeyJustDown_Old(Keys.M))
				{
					UIPositionManager.measureRect.Location = BaseGame.mouseInput.MousePosition.Location;
					return;
				}
				if (BaseGame.IsKeyDown_Old(Keys.M, false))
				{
					// While M is held, the size runs from the anchor to the mouse, clamped to at
					// least 1. For example, anchor (100,100) with the mouse at (90,150) gives size
					// (1,50), so dragging up or left collapses that side to one pixel.
					UIPositionManager.measureRect.Size = new Point(Math.Max(1, BaseGame.mouseInput.MousePosition.X - UIPositionManager.measureRect.X), Math.Max(1, BaseGame.mouseInput.MousePosition.Y - UIPositionManager.measureRect.Y));
				}
			}
		}

		/// <summary>
		/// The ratio is switched before the reload so GetFilename picks the new file. Unsaved edits
		/// for the old ratio are discarded, not written.
		/// </summary>
		public static void ChangeRatio(Ratio newRatio)
		{
			UIPositionManager.CurrentRatio = newRatio;
			UIPositionManager.LoadPositionData();
		}

		/// <summary>
		/// The getter and setter use different index spaces. The getter maps the dropdown's current
		/// index through choiceLookup to a UIPositions index; the setter takes a dropdown index.
		/// For example, with a filter that puts UIPositions[120] at option 0, the getter returns
		/// 120, while setting 0 selects it.
		/// </summary>
		private static int CurrentPositionToEdit
		{
			get
			{
				return UIPositionManager.choiceLookup[UIPositionManager.ElementDropdown.CurrentIndex];
			}
			set
			{
				UIPositionManager.ElementDropdown.SetCurrentOption(value);
			}
		}

		/// <summary>
		/// Moves one option up, wrapping to the last option. For example, with OptionCount 5, index
		/// 0 becomes 4.
		/// </summary>
		private static void MoveUpList()
		{
			if (UIPositionManager.ElementDropdown.CurrentIndex <= 0)
			{
				UIPositionManager.ElementDropdown.SetCurrentOption(UIPositionManager.ElementDropdown.OptionCount - 1);
				return;
			}
			UIPositionManager.ElementDropdown.SetCurrentOption(UIPositionManager.ElementDropdown.CurrentIndex - 1);
		}

		/// <summary>
		/// Moves one option down, wrapping to the first. For example, with OptionCount 5, index 4
		/// becomes 0.
		/// </summary>
		private static void MoveDownList()
		{
			if (UIPositionManager.ElementDropdown.CurrentIndex >= UIPositionManager.ElementDropdown.OptionCount - 1)
			{
				UIPositionManager.ElementDropdown.SetCurrentOption(0);
				return;
			}
			UIPositionManager.ElementDropdown.SetCurrentOption(UIPositionManager.ElementDropdown.CurrentIndex + 1);
		}

		/// <summary>
		/// Draws the editor overlay for the current element: the dropdown, three info lines, the
		/// element's edit view, optional labels for all filtered options, the name box while it is
		/// active, and the measuring rectangle.
		/// </summary>
		public static void EditDrawOverlay(BaseGame game)
		{
			UIPositionManager.ElementDropdown.Draw(game, TextStyleEnum.BODY, null);
			// When the edited element sits in the top 80 pixels, the dropdown moves to the bottom
			// and the info text moves down. Otherwise both stay near the top. The dropdown is
			// drawn before its location is updated, so a move shows from the next frame.
			if (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].OnScreenPosition.Y < 80)
			{
				UIPositionManager.ElementDropdown.UpdateLocation(300, BaseGame.GameWindowHeight - 200);
				game.DrawStyledString("Edit UI Position Mode of " + UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].Name, new Vector2(50f, 100f), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.EditorFont, 0, 1f);
				game.DrawStyledString(UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].DimensionInfo, new Vector2(50f, 120f), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.EditorFont, 0, 1f);
				// ForcedMode 0 reads as controller-specific; any other value reads as keyboard and
				// mouse, matching how EditUpdate sets LastUsedController.
				game.DrawStyledString((UIPositionManager.ForcedMode == 0) ? "Game Controller specific, f4 to toggle" : "Kb & M specific, f4 to toggle", new Vector2(50f, 140f), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.EditorFont, 0, 1f);
			}
			else
			{
				UIPositionManager.ElementDropdown.UpdateLocation(300, 10);
				game.DrawStyledString("Edit UI Position Mode of " + UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].Name, new Vector2(50f, 50f), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.EditorFont, 0, 1f);
				game.DrawStyledString(UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].DimensionInfo, new Vector2(50f, 70f), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.EditorFont, 0, 1f);
				game.DrawStyledString((UIPositionManager.ForcedMode == 0) ? "Game Controller specific, f4 to toggle" : "Kb & M specific, f4 to toggle", new Vector2(50f, 90f), TextStyleEnum.OUTLINED_CONTRAST, TextAlignment.Default, GlobalFonts.EditorFont, 0, 1f);
			}
			// The element's own edit view is drawn after the info text, so it appears above it.
			UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].DrawEditPosition(game);
			// Holding Shift hides the labels temporarily without changing ShowOptions. Labels are
			// drawn for the filtered options only, in dropdown order.
			if (UIPositionManager.ShowOptions && !BaseGame.IsShiftDown(false))
			{
				for (int i = 0; i < UIPositionManager.ElementDropdown.OptionCount; i++)
				{
					UIPositionManager.UIPositions[UIPositionManager.choiceLookup[i]].DrawLabel(game);
				}
			}
			// The name box is drawn only during text entry, above the element and the labels.
			if (UIPositionManager.enteringName)
			{
				UIPositionManager.enterName.Draw(game);
			}
			// Rectangle.IsEmpty is true only when location and size are all zero, so nothing is
			// drawn until M is first pressed. After that the rectangle stays visible until
			// something resets it.
			if (!UIPositionManager.measureRect.IsEmpty)
			{
				// The fill is purple at 60% opacity, with a one-pixel white outline and focus
				// lines at its centre, white first and then purple offset by (-2,+2).
				game.DrawColoredRectangle(UIPositionManager.measureRect, Color.Purple * 0.6f);
				game.DrawRectOutline(Color.White, UIPositionManager.measureRect, 1f);
				game.DrawFocusLine(UIPositionManager.measureRect.Center.X, UIPositionManager.measureRect.Center.Y, Color.White, 6);
				game.DrawFocusLine(UIPositionManager.measureRect.Center.X - 2, UIPositionManager.measureRect.Center.Y + 2, Color.Purple, 2);
			}
		}

		/// <summary>
		/// Builds the dropdown from elements whose name contains filter, case-insensitively. It
		/// fills choiceLookup so that dropdown option k maps to a UIPositions index. It reads
		/// UIPositions, so it must run after LoadPositionData.
		/// </summary>
		public static void Init(string filter)
		{
			List<string> list = new List<string>();
			UIPositionManager.choiceLookup.Clear();
			for (int i = 0; i < UIPositionManager.UIPositions.Count; i++)
			{
				// An empty filter matches every name, because IndexOf with an empty string returns
				// 0.
				if (UIPositionManager.UIPositions[i].Name.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) != -1)
				{
					list.Add(UIPositionManager.UIPositions[i].Name);
					// The key is the option's index in the dropdown. For example, if only
					// UIPositions[300] to [304] match, keys 0 to 4 map to 300 to 304.
					UIPositionManager.choiceLookup.Add(list.Count - 1, i);
				}
			}
			// A filter that matches nothing falls back to the unfiltered list rather than building
			// an empty dropdown.
			if (list.Count == 0)
			{
				UIPositionManager.Init("");
				return;
			}
			// A new dropdown replaces the previous one on every call, and only the new one is
			// wired to ChangedElement.
			UIPositionManager.ElementDropdown = new GUIControlDropdown(new Rectangle(300, 10, 250, 40), "Elements", list.ToArray(), 0, BaseGame.GameWindowHeight - 30, false);
			UIPositionManager.ElementDropdown.ChangedIndex += UIPositionManager.ChangedElement;
		}

		/// <summary>
		/// Switches the forced input mode to match a newly selected element: 0 for
		/// gamepad-specific, 1 for PC-specific, unchanged for non-specific. It ignores newvalue and
		/// reads the selection through CurrentPositionToEdit. EditUpdate applies the mode to
		/// LastUsedController on its next pass.
		/// </summary>
		private static void ChangedElement(int newvalue)
		{
			if (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].element == ElementUsage.GC_Specific)
			{
				UIPositionManager.ForcedMode = 0;
				return;
			}
			if (UIPositionManager.UIPositions[UIPositionManager.CurrentPositionToEdit].element == ElementUsage.PC_Specific)
			{
				UIPositionManager.ForcedMode = 1;
			}
		}

		/// <summary>
		/// Every reflected setting in reflection order. Indices into this list are what
		/// choiceLookup stores and what saving iterates over.
		/// </summary>
		public static List<UIElementSetting> UIPositions = new List<UIElementSetting>();

		/// <summary>
		/// Maps field names to the current instances. It is used while parsing to route a file line
		/// to its element by the line's first token.
		/// </summary>
		private static Dictionary<string, UIElementSetting> NamedUIElements = new Dictionary<string, UIElementSetting>();

		/// <summary>
		/// Null until Init runs. EditUpdate, EditDrawOverlay and CurrentPositionToEdit all
		/// dereference it.
		/// </summary>
		private static GUIControlDropdown ElementDropdown;

		/// <summary>
		/// Selects which file LoadPositionData and SavePositionData use. Changing it only through
		/// ChangeRatio also triggers a reload.
		/// </summary>
		private static Ratio CurrentRatio = Ratio.Ratio_16_9;

		/// <summary>
		/// Invoked once at the end of each LoadPositionData and held as null while lines are
		/// parsed. Being an Action type, it is skipped by the reflection pass.
		/// </summary>
		public static Action MadeUIPositionEdit;

		/// <summary>
		/// 0 forces controller mode and 1 forces keyboard and mouse while editing. F4 and
		/// ChangedElement set it; EditUpdate and EditDrawOverlay read it.
		/// </summary>
		public static int ForcedMode = 0;

		/// <summary>
		/// Static fields initialise in textual order, so this must stay above the array it sizes.
		/// Being Int32, it is excluded from reflection.
		/// </summary>
		public static int HOTBAR_COUNT = 10;

		/// <summary>
		/// An array, so it is skipped by reflection. It is refilled from PC_HotbarIconCentres1 to
		/// 10 after every reflection pass and shares those same objects.
		/// </summary>
		public static UIElementSetting[] PC_HotbarIconCentres = new UIElementSetting[UIPositionManager.HOTBAR_COUNT];

		/// <summary>
		/// GamepadSpecific marks an element as controller-only. The scroll wheel skips it while
		/// ForcedMode is 1, and selecting it sets ForcedMode to 0.
		/// </summary>
		[GamepadSpecific]
		public static UIElementSetting ControllerDpadPosition;

		[GamepadSpecific]
		public static UIElementSetting ControllerSlotPosition;

		[GamepadSpecific]
		public static UIElementSetting ControllerRadialSelectionPosition;

		[GamepadSpecific]
		public static UIElementRectangleSetting NEW_ControllerDpadRect;

		[GamepadSpecific]
		public static UIElementSetting NEW_ControllerIconSize;

		[GamepadSpecific]
		public static UIElementRectangleSetting NEW_ControllerActionRect;

		[GamepadSpecific]
		public static UIElementSetting ControllerIconSelected;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_DpadIcon1;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_DpadIcon2;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_DpadIcon3;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_DpadIcon4;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_CategoryBox;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_CategoryBoxUpArrow;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_CategoryBoxDownArrow;

		[GamepadSpecific]
		public static UIElementSetting GC_CategoryText;

		[GamepadSpecific]
		public static UIElementSetting GC_SelectedText;

		[GamepadSpecific]
		public static UIElementSetting GC_RadialUnselectedSize;

		[GamepadSpecific]
		public static UIElementSetting GC_RadialSelectedSize;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerIconA;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerIconB;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerIconX;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerIconY;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerInnerIconX;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerInnerIconY;

		[GamepadSpecific]
		public static UIElementRectangleSetting GC_ControllerInnerIconB;

		/// <summary>
		/// PCSpecific marks an element as keyboard-and-mouse-only. The scroll wheel skips it while
		/// ForcedMode is 0, and selecting it sets ForcedMode to 1.
		/// </summary>
		[PCSpecific]
		public static UIElementSetting PCDpadPosition;

		[PCSpecific]
		public static UIElementSetting PCToolbarStartPosition;

		/// <summary>
		/// With no attribute, this element is Non_Specific even though it sits among the
		/// PC-specific fields, so it is reachable in both forced modes.
		/// </summary>
		public static UIElementSetting FillingBarPosition;

		[PCSpecific]
		public static UIElementSetting PCAButtonPosition;

		[PCSpecific]
		public static UIElementRectangleSetting NEW_PCDpadRect;

		[PCSpecific]
		public static UIElementRectangleSetting PCHotbarRect;

		[PCSpecific]
		public static UIElementRectangleSetting NEW_PCToolbarStartRect;

		[PCSpecific]
		public static UIElementRectangleSetting NEW_PCDpadIconRect;

		[PCSpecific]
		public static UIElementRectangleSetting NEW_PC_A_ACTION_RECT;

		[PCSpecific]
		public static UIElementSetting PCHotbarText;

		[PCSpecific]
		public static UIElementRectangleSetting PCHotbarItemRect;

		[PCSpecific]
		public static UIElementRectangleSetting PC_DpadIcon1;

		[PCSpecific]
		public static UIElementRectangleSetting PC_DpadIcon2;

		[PCSpecific]
		public static UIElementRectangleSetting PC_DpadIcon3;

		[PCSpecific]
		public static UIElementRectangleSetting PC_DpadIcon4;

		[PCSpecific]
		public static UIElementRectangleSetting PC_DpadIcon5;

		[PCSpecific]
		public static UIElementSetting PC_DpadIcon1Text;

		[PCSpecific]
		public static UIElementSetting PC_DpadIcon2Text;

		[PCSpecific]
		public static UIElementSetting PC_DpadIcon3Text;

		[PCSpecific]
		public static UIElementSetting PC_DpadIcon4Text;

		[PCSpecific]
		public static UIElementSetting PC_DpadIcon5Text;

		/// <summary>
		/// Each numbered hotbar field is a separate element with its own saved line, keyed by its
		/// exact field name.
		/// </summary>
		[PCSpecific]
		public static UIElementSetting PC_Hotbar1Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar2Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar3Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar4Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar5Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar6Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar7Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar8Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar9Text;

		[PCSpecific]
		public static UIElementSetting PC_Hotbar10Text;

		/// <summary>
		/// These ten fields are the objects PC_HotbarIconCentres points to, in order 1 to 10 at
		/// indices 0 to 9.
		/// </summary>
		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres1;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres2;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres3;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres4;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres5;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres6;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres7;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres8;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres9;

		[PCSpecific]
		public static UIElementSetting PC_HotbarIconCentres10;

		[PCSpecific]
		public static UIElementSetting PC_A_ActionText;

		[PCSpecific]
		public static UIElementRectangleSetting PC_A_InteractRect;

		/// <summary>
		/// Elements from here on carry no attribute and are Non_Specific. The declared field type
		/// decides which setting subclass is created and therefore how its file line is parsed and
		/// written.
		/// </summary>
		public static UIElementSetting TooltipMainActionPosition;

		public static UIElementSetting TooltipSecondActionPosition;

		public static UIElementSetting TimeOfDayPosition;

		public static UIElementSetting BrassCounterIconPosition;

		public static UIElementSetting BrassCounterTextPosition;

		public static UIElementSetting ItemBox_Rating;

		public static UIElementSetting ItemBox_FilterInfo;

		public static UIElementSetting ItemBox_FilterText;

		public static UIElementSetting ItemBox_FilterLT;

		public static UIElementSetting ItemBox_FilterRT;

		/// <summary>
		/// UIElementSpriteSetting fields are the elements F2 opens in the sprite picker. The
		/// spriteIdx and isExpanded values chosen there are copied back into them.
		/// </summary>
		public static UIElementSpriteSetting ItemBox_FilterLeft;

		public static UIElementSpriteSetting ItemBox_FilterRight;

		public static UIElementRectangleSetting ItemBox_RatingHighlight;

		public static UIElementRectangleSetting ItemBox_Filter;

		public static UIElementSetting FlourMillWheat;

		public static UIElementSetting FlourMillSprite;

		public static UIElementSetting FlourMillCI;

		public static UIElementSetting FlourMillResult;

		public static UIElementSetting TaxMirror;

		public static UIElementSetting TaxMirrorPlayer;

		public static UIElementSetting GameTask_Pin;

		public static UIElementSetting NPCOverview_HeadingStart;

		public static UIElementSetting NPCOverview_ListHeadingStart;

		public static UIElementSetting NPCOverview_ListStart;

		public static UIElementSetting NPCStatus_RightArrow;

		public static UIElementSetting NPCStatus_LeftArrow;

		public static UIElementRectangleSetting NPCStatus_LocationBox;

		public static UIElementSetting Sack_Title;

		public static UIElementSetting Sack_Sprite;

		public static UIElementSetting Sack_Rating;

		public static UIElementRectangleSetting Sack_Box;

		/// <summary>
		/// UIElementControlHint fields are one of the two types whose Text F2 lets the editor
		/// retype.
		/// </summary>
		public static UIElementControlHint Sack_Accept;

		public static UIElementControlHint Screen_ConfirmYes;

		public static UIElementControlHint Screen_ConfirmNo;

		public static UIElementControlHint ToolPickup_Accept;

		public static UIElementControlHint Racing_Bet;

		public static UIElementControlHint Bid_Accept;

		public static UIElementControlHint Bid_Cancel;

		public static UIElementControlHint Skill_ReturnToGifting;

		public static UIElementControlHint Skill_Close;

		public static UIElementControlHint Skill_Complete;

		public static UIElementSetting TooltipTextAlignment;

		public static UIElementSetting Skill_LB;

		public static UIElementSetting Skill_RB;

		public static UIElementSetting Skill_TreeCharacter;

		public static UIElementRectangleSetting Skill_LineSetup;

		/// <summary>
		/// Reflection creates this as UIElementTileBoxSetting through its parameterless
		/// constructor, like every other field type here.
		/// </summary>
		public static UIElementTileBoxSetting Skill_Popout;

		public static UIElementRectangleSetting Skill_TreeBox;

		public static UIElementRectangleSetting Inventory_SelectedItemPanel;

		public static UIElementRectangleSetting Inventory_Bag;

		public static UIElementRectangleSetting Inventory_MainBox;

		public static UIElementRectangleSetting Inventory_ItemArea;

		public static UIElementRectangleSetting Inventory_ItemDisplayBox;

		public static UIElementRectangleSetting Inventory_SubCategoryFilter;

		public static UIElementSpriteSetting Inventory_FilterLT;

		public static UIElementSpriteSetting Inventory_FilterRT;

		public static UIElementSpriteSetting Inventory_FilterLeft;

		public static UIElementSpriteSetting Inventory_FilterRight;

		public static UIElementSetting Inventory_ToolXP;

		public static UIElementSetting Inventory_SubCategoryStart;

		public static UIElementSetting Inventory_SubCategoryInfo;

		public static UIElementSetting Inventory_SubCategoryText;

		public static UIElementSetting Inventory_CategoryStart;

		public static UIElementSetting Inventory_SelectedElementStart;

		public static UIElementSetting Inventory_SelectedElementRating;

		public static UIElementSetting Inventory_SelectedElementTrait;

		public static UIElementControlHint Inventory_Equip;

		public static UIElementControlHint Inventory_Read;

		public static UIElementControlHint Inventory_Hold;

		public static UIElementControlHint Inventory_Use;

		public static UIElementControlHint Inventory_Discard;

		public static UIElementControlHint Inventory_Close;

		public static UIElementControlHint Sleeping_Accept;

		public static UIElementControlHint Sleeping_Cancel;

		public static UIElementSpriteSetting Inventory_CategoryLB;

		public static UIElementSpriteSetting Inventory_CategoryLBText;

		public static UIElementSpriteSetting Inventory_CategoryRB;

		public static UIElementSpriteSetting Inventory_CategoryRBText;

		public static UIElementSpriteSetting Ledger_CategoryLB;

		public static UIElementSpriteSetting Ledger_CategoryLBText;

		public static UIElementSpriteSetting Ledger_CategoryRB;

		public static UIElementSpriteSetting Ledger_CategoryRBText;

		public static UIElementSpriteSetting Status_FilterLT;

		public static UIElementSpriteSetting Status_FilterRT;

		public static UIElementRectangleSetting DANDELION_CENTRE_RECT;

		public static UIElementSetting DANDELION_SEED_SIZE;

		public static UIElementSetting IntroScreen_SkinSetting;

		public static UIElementSetting IntroScreen_HairSetting;

		public static UIElementSetting FamilySecretBox;

		public static UIElementRectangleSetting FamilySecretCode;

		public static UIElementRectangleSetting FamilySecretSurroundBox;

		public static UIElementRectangleSetting FamilySecretCodeFound;

		public static UIElementRectangleSetting FamilySecretCodeNumberFound;

		public static UIElementSetting FamilySecretCodeProperty;

		public static UIElementSetting FamilySecretCodeFoundText;

		public static UIElementSetting FamilySecretCodeNumber;

		public static UIElementRectangleSetting FamilySecretArrows;

		public static UIElementRectangleSetting FamilySecretRewardBox;

		public static UIElementSetting FamilySecretRewardText;

		public static UIElementControlHint FamilySecretClaim;

		public static UIElementControlHint FamilySecretUnlock;

		public static UIElementControlHint FamilySecretExit;

		public static UIElementControlHint Choice_Accept;

		public static UIElementControlHint Choice_Cancel;

		public static UIElementSetting GoddessStatue_OfferingText;

		public static UIElementSetting GoddessStatue_OfferingReason;

		public static UIElementSetting GoddessStatue_TravelText;

		public static UIElementSetting GoddessStatue_TravelCost;

		public static UIElementSetting GoddessStatue_Status;

		public static UIElementSetting Goddess_Circle1;

		public static UIElementSetting Goddess_Circle2;

		public static UIElementSetting Goddess_Circle3;

		public static UIElementSetting Goddess_Circle4;

		public static UIElementSetting Goddess_Circle5;

		public static UIElementSetting Goddess_Circle6;

		public static UIElementSetting Goddess_UpBeam;

		public static UIElementSetting Goddess_RightBeam;

		public static UIElementSetting Goddess_LeftBeam;

		public static UIElementSetting Goddess_DownBeam;

		public static UIElementSetting Goddess_Label;

		public static UIElementSetting Goddess_CircleCenter;

		public static UIElementSetting Goddess_FirstBoon;

		public static UIElementSetting Goddess_SecondBoon;

		public static UIElementSetting Goddess_ThirdBoon;

		public static UIElementSetting Goddess_Blessing;

		public static UIElementSetting Goddess_FirstBoonText;

		public static UIElementSetting Goddess_SecondBoonText;

		public static UIElementSetting Goddess_ThirdBoonText;

		public static UIElementSetting Goddess_BlessingText;

		public static UIElementSetting Goddess_BoonPos1;

		public static UIElementSetting Goddess_BoonPos2;

		public static UIElementSetting Goddess_BoonPos3;

		public static UIElementSetting Goddess_JinxPos1;

		public static UIElementSetting Goddess_JinxPos2;

		public static UIElementSetting Goddess_JinxPos3;

		public static UIElementControlHint GoddessControlHint_Info;

		public static UIElementControlHint GoddessControlHint_Back;

		public static UIElementControlHint GoddessControlHint_Assign;

		public static UIElementSetting Wheel_Control;

		public static UIElementSetting NewItemPopup;

		public static UIElementSetting NewItemTitle;

		public static UIElementRectangleSetting NewItemDescription;

		public static UIElementRectangleSetting NewItemDescriptionBox;

		public static UIElementControlHint NewItemGamepadControl;

		public static UIElementControlHint ScreenBanner_Store;

		public static UIElementControlHint ScreenBanner_LetGo;

		public static UIElementControlHint ScreenBanner_Collect;

		public static UIElementControlHint Status_Close;

		public static UIElementControlHint Status_ToggleDetails;

		public static UIElementRectangleSetting Status_TraitBox;

		public static UIElementRectangleSetting Status_StatBox;

		public static UIElementRectangleSetting Status_RelationLikeItem;

		public static UIElementSetting Status_RelationName;

		public static UIElementSetting Status_RelationLikeIcon;

		public static UIElementSetting Status_RelationHateIcon;

		public static UIElementSetting Status_RelationHeart;

		public static UIElementSetting Status_RelationHeartIcon;

		public static UIElementSetting Status_JinxIcon;

		public static UIElementSetting Status_BoonIcon;

		public static UIElementSetting Status_FoodIcon;

		public static UIElementTileBoxSetting Status_RelationTopBox;

		public static UIElementSetting Barter_Brass;

		public static UIElementSetting Ledger_SelectedStockIcon;

		public static UIElementSetting Ledger_SelectedStockName;

		public static UIElementSetting Ledger_SelectedStockQuality;

		public static UIElementSetting Ledger_SelectedStockAmount;

		public static UIElementSetting Ledger_SelectedStockInv;

		public static UIElementSetting Ledger_SelectedStockRestock;

		/// <summary>
		/// UIElementText fields are the other type whose Text is editable through F2 and the name
		/// box.
		/// </summary>
		public static UIElementText Ledger_SelectedStockNoOrder;

		public static UIElementSetting Ledger_SelectedStockOrderStar;

		public static UIElementSetting Ledger_SelectedStockOrderAmount;

		public static UIElementSetting Ledger_SelectedStockOrderCost;

		public static UIElementSetting Ledger_SelectedStockOrderAvailable;

		public static UIElementSetting Ledger_SelectedStockOrderRepNeeded;

		public static UIElementSetting Ledger_SelectedStockOrderDelivery;

		public static UIElementSetting Ledger_SelectedWorkerPortrait;

		public static UIElementSetting Ledger_SelectedWorkerName;

		public static UIElementSetting Ledger_SelectedWorkerStamina;

		public static UIElementSetting Ledger_SelectedWorkerXP;

		public static UIElementSetting Ledger_SelectedWorkerStatColumn1;

		public static UIElementSetting Ledger_SelectedWorkerStatColumn2;

		public static UIElementText Ledger_AlreadyUsedWorker;

		public static UIElementControlHint Ledger_XControlHint;

		public static UIElementControlHint Ledger_YControlHint;

		public static UIElementControlHint Ledger_AControlHint;

		public static UIElementSetting Ledger_BControl;

		public static UIElementSetting Ledger_RepMessage;

		public static UIElementSetting Ledger_HireWorkerUp;

		public static UIElementSetting Ledger_HireWorkerDown;

		public static UIElementSetting Ledger_SelectedWorkerStaminaBar;

		public static UIElementSetting Ledger_SelectedWorkerXPBar;

		public static UIElementSetting Ledger_BookLeft;

		public static UIElementSetting Ledger_BookRight;

		public static UIElementRectangleSetting Ledger_SelectedStockOrderBox;

		public static UIElementRectangleSetting Ledger_Worker1Box;

		public static UIElementRectangleSetting Ledger_Worker2Box;

		public static UIElementRectangleSetting Ledger_FromHourBox;

		public static UIElementRectangleSetting Ledger_ToHourBox;

		public static UIElementControlHint Ledger_InvToStockHint;

		public static UIElementControlHint OrderStockConfirm;

		public static UIElementControlHint OrderStockCancel;

		public static UIElementControlHint Ledger_ToggleOrder;

		public static UIElementControlHint Ledger_ViewShop;

		public static UIElementControlHint Ledger_Close;

		public static UIElementSetting Planner_LB;

		public static UIElementSetting Planner_RB;

		public static UIElementSetting Planner_DayText;

		public static UIElementSetting Planner_RightContent;

		public static UIElementSetting Planner_RightContentSecondColumn;

		public static UIElementSetting Planner_SelectedWorkerPortrait;

		public static UIElementSetting Planner_SelectedWorkerStatColumn1;

		public static UIElementSetting Planner_SelectedWorkerStatColumn2;

		public static UIElementControlHint Planner_ToggleDaySelectCI;

		public static UIElementControlHint Planner_SetCI;

		public static UIElementControlHint Planner_AcceptCI;

		public static UIElementControlHint Planner_CancelCI;

		public static UIElementSetting GatheringEquipmentHeader;

		public static UIElementRectangleSetting GatheringEquipmentBox;

		public static UIElementSetting GatheringSlotStart;

		public static UIElementSetting GatheringLocationHeader;

		public static UIElementRectangleSetting GatheringLocationBox;

		public static UIElementSetting GatheringProgressHeader;

		public static UIElementSetting GatheringStamina;

		public static UIElementSetting GatheringHealth;

		public static UIElementSetting GatheringItems;

		public static UIElementSetting Planner_GatherLB;

		public static UIElementSetting Planner_GatherRB;

		public static UIElementRectangleSetting GatheringDestination;

		public static UIElementRectangleSetting GatheringCategory;

		public static UIElementRectangleSetting Gathering_EquipSelectBox;

		public static UIElementRectangleSetting GatheringItemArea;

		public static UIElementSetting GatheringEquipmentName;

		public static UIElementSetting GatheringEquipmentNameLevel;

		public static UIElementSetting Gathering_RightArrow;

		public static UIElementSetting Gathering_LeftArrow;

		public static UIElementSetting Gathering_DifficultyRating;

		public static UIElementControlHint GatheringEquipThis;

		public static UIElementControlHint Gathering_GatherCI;

		public static UIElementRectangleSetting GatheringProgressBox;

		public static UIElementControlHint PetWhistleClose;

		public static UIElementControlHint PetWhistleFollowToggle;

		public static UIElementControlHint PetWhistleSendHome;

		public static UIElementControlHint PetWhistleSummon;

		public static UIElementControlHint PetWhistleStay;

		public static UIElementRectangleSetting PetWhistleBox;

		public static UIElementSetting PetWhistleUpArrow;

		public static UIElementSetting PetWhistleDownArrow;

		public static UIElementSetting PetWhistleNameText;

		public static UIElementSetting PetWhistleStatusText;

		public static UIElementSetting PetWhistlePic;

		public static UIElementSetting MarriagePlanner_AcceptCI;

		public static UIElementRectangleSetting MarriagePlannerEventBox;

		public static UIElementRectangleSetting MarriagePlannerDateBox;

		public static UIElementRectangleSetting NoticeboardDetails;

		public static UIElementControlHint NoticeboardSelect;

		public static UIElementControlHint NoticeboardAccept;

		public static UIElementControlHint NoticeboardAddToCalendar;

		public static UIElementControlHint NoticeboardCancel;

		public static UIElementControlHint NoticeboardClose;

		public static UIElementRectangleSetting BrassCounterBox;

		public static UIElementRectangleSetting YInfoBox;

		public static UIElementRectangleSetting BookBox;

		public static UIElementControlHint Book_Close;

		public static UIElementControlHint Mon_Close;

		public static UIElementRectangleSetting Mon_FriendshipMeter;

		public static UIElementRectangleSetting Mon_MainBox;

		public static UIElementRectangleSetting Mon_NameStart;

		public static UIElementSetting Mon_NPCMeter;

		public static UIElementSetting Mon_NPCRating;

		public static UIElementSetting Mon_NPCPts;

		public static UIElementText Mon_HouseName;

		public static UIElementRectangleSetting MailBox;

		public static UIElementRectangleSetting MailBox_ArchiveHeadings;

		public static UIElementSetting MailBoxNewHeader;

		public static UIElementSetting MailBoxArchiveHeader;

		public static UIElementSetting MailBox_ToOpenTitle;

		public static UIElementControlHint MailBox_Read;

		public static UIElementControlHint MailBox_Delete;

		public static UIElementControlHint MailBox_Close;

		public static UIElementControlHint MailBox_OpenGift;

		public static UIElementSetting MailBox_RightArrow;

		public static UIElementSetting MailBox_LeftArrow;

		public static UIElementSetting MailBox_UnopenedRightArrow;

		public static UIElementSetting MailBox_UnopenedLeftArrow;

		public static UIElementSpriteSetting Mailbox_LB;

		public static UIElementSpriteSetting Mailbox_LBText;

		public static UIElementSpriteSetting Mailbox_RB;

		public static UIElementSpriteSetting Mailbox_RBText;

		public static UIElementSetting Mailbox_GiftRating;

		public static UIElementSetting Mailbox_GiftCount;

		public static UIElementSetting Mailbox_GiftBox;

		public static UIElementSetting Mailbox_GiftName;

		public static UIElementSetting Mailbox_GiftSpriteCenter;

		public static UIElementSetting Changelog_RightArrow;

		public static UIElementSetting Changelog_LeftArrow;

		public static UIElementRectangleSetting OptionsScreenResume;

		public static UIElementRectangleSetting OptionsScreenCredits;

		public static UIElementRectangleSetting OptionsScreenQuit;

		public static UIElementRectangleSetting OptionsScreenVolume;

		public static UIElementRectangleSetting OptionsScreenAmbientVolume;

		public static UIElementRectangleSetting OptionsScreenMusicVolume;

		public static UIElementRectangleSetting OptionsScreenInverseXCheck;

		public static UIElementRectangleSetting OptionsScreenInverseYCheck;

		public static UIElementRectangleSetting OptionsScreenInverseHotbar;

		public static UIElementRectangleSetting OptionsScreenTooltip;

		public static UIElementRectangleSetting OptionsScreenOptions;

		public static UIElementRectangleSetting KeybindingApply;

		public static UIElementRectangleSetting KeybindingReset;

		public static UIElementRectangleSetting OptionsScreenKBMClickOption;

		public static UIElementRectangleSetting OptionsScreenKBMHoldOption;

		public static UIElementRectangleSetting OptionsScreenGamepadClickOption;

		public static UIElementRectangleSetting OptionsScreenGamepadHoldOption;

		public static UIElementRectangleSetting OptionsScreenDefaultRunOption;

		public static UIElementRectangleSetting OptionsScreenPixelFontOption;

		public static UIElementRectangleSetting OptionsScreen_Option;

		public static UIElementRectangleSetting OptionsScreenKeys;

		public static UIElementRectangleSetting OptionsScreenKeybindings;

		public static UIElementRectangleSetting OptionsScreenStats;

		public static UIElementRectangleSetting AnimalSelect_PriceBox;

		public static UIElementSetting AnimalSelect_PriceString;

		public static UIElementSetting AnimalSelect_PriceRightArrow;

		public static UIElementSetting AnimalSelect_PriceLeftArrow;

		public static UIElementRectangleSetting AnimalSelect_AnimalBox;

		public static UIElementSetting AnimalSelect_AdjustPriceCI;

		public static UIElementSetting AnimalSelect_SellCI;

		public static UIElementControlHint Gifting_AHint;

		public static UIElementControlHint Gifting_BHint;

		public static UIElementControlHint Gifting_YHint;

		public static UIElementRectangleSetting ChatSystem_OptionCentre;

		public static UIElementSetting ChatSystem_Heart;

		public static UIElementControlHint ChatSystem_AcceptGift;

		public static UIElementControlHint ChatSystem_CancelGift;

		public static UIElementRectangleSetting ChatSystem_ResponseBox;

		public static UIElementRectangleSetting ChatSystem_FavourBox;

		public static UIElementRectangleSetting ChatSystem_CharacterBox;

		public static UIElementRectangleSetting ChatSystem_ItemGridSize;

		public static UIElementRectangleSetting ChatSystem_ItemGridBorder;

		public static UIElementRectangleSetting ChatSystem_ItemBox;

		public static UIElementSetting ChatSystem_RelationLikeItem;

		public static UIElementSetting ChatSystem_RelationDislikeItem;

		public static UIElementSetting ChatSystem_RelationLikeIcon;

		public static UIElementSetting ChatSystem_RelationHateIcon;

		public static UIElementRectangleSetting BlacksmithSell_ItemGridSize;

		public static UIElementRectangleSetting BlacksmithSell_ItemGridBorder;

		public static UIElementRectangleSetting BlacksmithSell_Tray;

		public static UIElementRectangleSetting BlacksmithRecycleBox;

		public static UIElementRectangleSetting BlacksmithStock_ItemGridSize;

		public static UIElementRectangleSetting BlacksmithStock_ItemGridBorder;

		public static UIElementRectangleSetting Glutton_ItemGridSize;

		public static UIElementRectangleSetting Glutton_ItemGridBorder;

		public static UIElementRectangleSetting Glutton_Tray;

		public static UIElementRectangleSetting Cooking_RecipeList;

		public static UIElementRectangleSetting Cooking_RecipeItemSetup;

		public static UIElementSetting Cooking_IconLevel;

		public static UIElementSetting Cooking_Pot;

		public static UIElementControlHint Cooking_Store;

		public static UIElementControlHint Cooking_Eat;

		public static UIElementControlHint Cooking_Discard;

		public static UIElementControlHint Cooking_SelectRecipe;

		public static UIElementSetting LedgerMoney_Position;

		public static UIElementSetting BlacksmithStock_Shelf;

		public static UIElementSetting BlacksmithStock_Orders;

		public static UIElementControlHint BlacksmithStock_Send;

		public static UIElementControlHint BlacksmithStock_Recycle;

		public static UIElementControlHint BlacksmithStock_Close;

		public static UIElementSetting RatingScreen_Close;

		public static UIElementSetting RatingScreen_Ore;

		public static UIElementSetting RatingScreen_Sharpness;

		public static UIElementSetting RatingScreen_Durability;

		public static UIElementSetting RatingScreen_Overall;

		public static UIElementRectangleSetting RatingScreen_ResultBox;

		public static UIElementSetting LoadScreen_UpArrow;

		public static UIElementSetting LoadScreen_DownArrow;

		public static UIElementSetting Ledger_UpArrow;

		public static UIElementSetting Ledger_DownArrow;

		public static UIElementSetting BSCrafting_UpArrow;

		public static UIElementSetting BSCrafting_DownArrow;

		public static UIElementRectangleSetting BS_OrderBox;

		public static UIElementSetting Oven_Top;

		public static UIElementSetting Oven_Bottom;

		public static UIElementSetting Oven_Tray;

		public static UIElementSetting Oven_Paddle;

		public static UIElementSetting Oven_HeatLevel;

		public static UIElementSetting BS_Crucible;

		public static UIElementSetting BS_Coals;

		public static UIElementSetting BS_Bellows;

		public static UIElementSetting BS_Mould;

		public static UIElementSetting BS_EasingHot;

		public static UIElementSetting BS_EasingCold;

		public static UIElementSetting BS_HangOnControl;

		public static UIElementRectangleSetting BS_CustomerPatience;

		public static UIElementRectangleSetting BS_HeaderBox;

		public static UIElementRectangleSetting BS_HeatBox;

		public static UIElementRectangleSetting BS_CoolBox;

		public static UIElementRectangleSetting BS_FurnaceBox;

		public static UIElementRectangleSetting BS_AnvilBox;

		public static UIElementRectangleSetting BS_GrindBox;

		public static UIElementRectangleSetting BS_ResultChoice;

		public static UIElementRectangleSetting OptionsScreenChangelog;

		public static UIElementRectangleSetting OptionsScreenLog;

		public static UIElementRectangleSetting OptionsScreenDiscord;

		public static UIElementRectangleSetting OptionsScreenTwitter;

		public static UIElementRectangleSetting OptionsScreenUnstuck;

		public static UIElementRectangleSetting OptionsScreenAILog;

		public static UIElementRectangleSetting UI_TaskStart;

		public static UIElementRectangleSetting UI_Calendar_TaskBox;

		public static UIElementRectangleSetting UI_Calendar_SelectedTask;

		public static UIElementRectangleSetting UI_Calendar_ReminderBox;

		public static UIElementRectangleSetting UI_Calendar_TopBox;

		public static UIElementRectangleSetting UI_Calendar_HeaderBox;

		public static UIElementSetting Calendar_HeaderStart;

		public static UIElementSetting UI_Task_UpArrow;

		public static UIElementSetting UI_Task_DownArrow;

		public static UIElementControlHint Calendar_Reminder;

		public static UIElementControlHint Calendar_Close;

		public static UIElementControlHint Calendar_Create;

		public static UIElementControlHint Calendar_RemoveConfirm;

		public static UIElementControlHint Calendar_RemoveCancel;

		public static UIElementControlHint Calendar_Pin;

		public static UIElementControlHint Calendar_RemoveTask;

		public static UIElementSpriteSetting Calendar_LB;

		public static UIElementSpriteSetting Calendar_LBText;

		public static UIElementSpriteSetting Calendar_RB;

		public static UIElementSpriteSetting Calendar_RBText;

		public static UIElementSpriteSetting Status_LB;

		public static UIElementSpriteSetting Status_LBText;

		public static UIElementSpriteSetting Status_RB;

		public static UIElementSpriteSetting Status_RBText;

		public static UIElementControlHint TaskCreate_Next;

		public static UIElementControlHint TaskCreate_Back;

		public static UIElementRectangleSetting TaskBox_ItemGridSize;

		public static UIElementRectangleSetting TaskBox_ItemGridBorder;

		public static UIElementRectangleSetting GoddessGift_TokenBox;

		public static UIElementRectangleSetting GoddessGift_ItemBox;

		public static UIElementSetting GoddessGift_Label;

		public static UIElementSetting GoddessGift_OfferName;

		public static UIElementSetting GoddessGift_OfferRating;

		public static UIElementSetting GoddessGift_OfferItem;

		public static UIElementSetting GoddessGift_OfferConfirm;

		public static UIElementRectangleSetting Gifting_ItemGridSize;

		public static UIElementRectangleSetting Gifting_ItemGridBorder;

		public static UIElementRectangleSetting Gifting_CharacterBox;

		public static UIElementRectangleSetting Gifting_LarderBox;

		public static UIElementSetting Gifting_PriceUpArrow;

		public static UIElementSetting Gifting_PriceDownArrow;

		public static UIElementSetting Gifting_SellItem;

		public static UIElementSetting Gifting_SellItemName;

		public static UIElementSetting Gifting_StarRating;

		public static UIElementSetting Gifting_QuantityString;

		public static UIElementSetting Gifting_PriceString;

		public static UIElementRectangleSetting Gifting_PriceBox;

		public static UIElementControlHint GiftSellingItemSetItem;

		public static UIElementRectangleSetting Delivery_NPCBox;

		public static UIElementSetting Delivery_SellItem;

		public static UIElementSetting Delivery_SellItemName;

		public static UIElementSetting Delivery_StarRating;

		public static UIElementSetting Goddess_Stone;

		public static UIElementSetting Goddess_BowlItem;

		public static UIElementSetting Goddess_Bowl;

		public static UIElementSetting Goddess_WheelLeft;

		public static UIElementSetting Goddess_WheelLeftText;

		public static UIElementSetting Goddess_WheelRight;

		public static UIElementSetting Goddess_WheelRightText;

		public static UIElementSpriteSetting Goddess_LeftArrow;

		public static UIElementSpriteSetting Goddess_RightArrow;

		public static UIElementRectangleSetting Goddess_SymbolMiddle;

		public static UIElementControlHint Goddess_AHint;

		public static UIElementControlHint Goddess_XHint;

		public static UIElementControlHint Goddess_YHint;

		public static UIElementControlHint Goddess_BHint;

		public static UIElementText Goddess_Name;

		public static UIElementText Goddess_Description;

		public static UIElementRectangleSetting SellingBox_ShopkeeperTotal;

		public static UIElementRectangleSetting SellingBox_WantedBox;

		public static UIElementRectangleSetting SellingBox_SellBox;

		public static UIElementRectangleSetting SellingBox_ItemGridSize;

		public static UIElementRectangleSetting SellingBox_ItemGridBorder;

		public static UIElementSetting SellingBox_RatingPosition;

		public static UIElementSetting SellingBox_ShopkeeperLeft;

		public static UIElementSetting SellingBox_ShopkeeperFundBox;

		public static UIElementSetting SellingBox_MainBox;

		public static UIElementSetting SellingBox_WantedText;

		public static UIElementSetting SellingBox_WantedPayingPrice;

		public static UIElementSetting SellingBox_IndividualPrice;

		public static UIElementSetting SellingBox_SellingPrice;

		public static UIElementSetting SellingBox_SellingConfirm;

		public static UIElementSetting SellingBox_HighlightedName;

		public static UIElementSetting SellingBox_ItemRating;

		public static UIElementSetting SellingBox_WantedSprite;

		public static UIElementSetting SellingBox_Add1ControlTip;

		public static UIElementSetting SellingBox_AddAllControlTip;

		public static UIElementSetting SellingBox_ExitControlTip;

		public static UIElementSetting SellingBox_SellSprite;

		public static UIElementSetting SellingBox_SellText;

		public static UIElementSetting SellingBox_SellQuantity;

		public static UIElementSetting Buying_MainProp;

		public static UIElementSetting Buying_Portrait;

		public static UIElementRectangleSetting Buying_ItemStart;

		public static UIElementControlHint Buying_Buy;

		public static UIElementControlHint Buying_Cancel;

		public static UIElementRectangleSetting Buying_InfoBox;

		public static UIElementSetting Buying_InfoName;

		public static UIElementSetting Buying_InfoPrice;

		public static UIElementSetting Buying_InfoRating;

		public static UIElementRectangleSetting Buying_InfoDesc;

		public static UIElementControlHint TinkerUpgrade_Unlock;

		public static UIElementControlHint TinkerUpgrade_Exit;

		public static UIElementControlHint TinkerUpgrade_Help;

		public static UIElementRectangleSetting Ledger_TipRect;

		public static UIElementText Ledger_ReputationHeader;

		public static UIElementText Ledger_QuillHeader;

		public static UIElementText Ledger_FaeHeader;

		public static UIElementText Ledger_StaffColumn;

		public static UIElementText Ledger_HoursColumn;

		public static UIElementSetting DiggingDepth;

		public static UIElementSetting MapScreen_PanMap;

		public static UIElementControlHint Map_ToggleInfo;

		public static UIElementControlHint Map_Close;

		public static UIElementControlHint Map_ToggleMap;

		public static UIElementRectangleSetting Map_FilterBox;

		public static UIElementSpriteSetting Map_LB;

		public static UIElementSpriteSetting Map_LBText;

		public static UIElementSpriteSetting Map_RB;

		public static UIElementSpriteSetting Map_RBText;

		public static UIElementSetting Map_FilterRightArrow;

		public static UIElementSetting Map_FilterLeftArrow;

		public static UIElementRectangleSetting Task_FilterBox;

		public static UIElementRectangleSetting Task_FilterIcons;

		public static UIElementSpriteSetting Task_Left;

		public static UIElementSpriteSetting Task_Right;

		public static UIElementSetting Task_FilterRightArrow;

		public static UIElementSetting Task_FilterLeftArrow;

		/// <summary>
		/// Any non-private static field added to this class must be a UIElementSetting subtype or
		/// one of the excluded kinds; otherwise the reflection cast fails when positions are
		/// loaded.
		/// </summary>
		public static UIElementSetting FairweatherClock;

		public static UIElementSetting FairweatherMachination;

		/// <summary>
		/// Anchor and size of the measuring rectangle. The M key sets it; it stays zero, and
		/// therefore undrawn, until M is first pressed.
		/// </summary>
		private static Rectangle measureRect = default(Rectangle);

		/// <summary>
		/// True from an F2 press on a text or control-hint element until the name box reports
		/// ReadyToGo. While set, EditUpdate handles only the name box.
		/// </summary>
		private static bool enteringName = false;

		/// <summary>
		/// A single reusable name box. EnterMode seeds it with the element's current text on each
		/// F2.
		/// </summary>
		private static GameStateEnterName enterName = new GameStateEnterName(null);

		/// <summary>
		/// Toggled by F5; when true, EditDrawOverlay labels every filtered option unless Shift is
		/// held.
		/// </summary>
		private static bool ShowOptions = false;

		/// <summary>
		/// Dropdown index to UIPositions index, rebuilt by Init. It stays valid only while
		/// UIPositions keeps the same order and length as when Init ran.
		/// </summary>
		private static Dictionary<int, int> choiceLookup = new Dictionary<int, int>();
	}
}
