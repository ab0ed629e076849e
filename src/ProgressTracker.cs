/*
 * Runs the interactive task tree editor. It loads and saves ProgressData as XML, turns key and
 * mouse input into selection moves and edits, and draws the tree with a scroll bar. Update works
 * as a small mode machine: while a text entry is open (task name, blocked reason or update name),
 * only the shared enterName prompt gets input, and its text is written back once it reports
 * ReadyToGo. F3 switches to editing the update list. Draw clears mousePreviewTask before drawing
 * so that rows re-register hover each frame, and the next Update turns a click into a selection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Linq;
using System.IO;
using MonoProtoFramework.GUI;

namespace MonoProtoFramework
{
	public class ProgressTracker
	{
		/// <summary>
		/// Static so that ProgressTask.Draw can look up update names by UpdateID.
		/// </summary>
		public static ProgressData currentData = new ProgressData();

		/// <summary>
		/// A relative path, resolved one directory above the process working directory.
		/// </summary>
		const string Filename = "..\\ProgressTracker.xml";

		static XmlSerializer serializer = new XmlSerializer(typeof(ProgressData));

		ProgressTask selectedTask = null;
		
		/// <summary>
		/// Set by ProgressTask.Draw for the hovered row and cleared at the start of each tree Draw.
		/// </summary>
		public static ProgressTask mousePreviewTask = null;

		/// <summary>
		/// One prompt serves all three entry modes. The entering flags decide which field receives
		/// its text.
		/// </summary>
		GameStateEnterName enterName = new GameStateEnterName(null);

		bool enteringName = false;
		bool enteringBlock = false;
		bool enteringUpdateName = false;

		bool editingUpdates = false;

		GUIControlScrollBar scrollBar;

		/// <summary>
		/// Computed in Update and reused by Draw to decide whether the scroll bar is shown.
		/// </summary>
		int totalDrawnHeight = 0;

		/// <summary>
		/// The highlighted row while editing updates.
		/// </summary>
		int updateIdx = 0;
		/// <summary>
		/// Top margin of the tree, also subtracted from the window height when deciding whether
		/// scrolling is needed.
		/// </summary>
		int yoffset = 10;

		public ProgressTracker()
		{
			LoadData();

			scrollBar = new GUIControlScrollBar(new Rectangle(BaseGame.GameWindowWidth - 100, 0, 100, BaseGame.GameWindowHeight ), BaseGame.GameWindowHeight, 20);
		}

		/// <summary>
		/// Falls back to an empty tree when no file exists. Init runs in both cases so that parent
		/// links are in place.
		/// </summary>
		public void LoadData()
		{
			if(File.Exists(Filename))
			{
				using (XmlReader reader = XmlReader.Create(Filename))
				{
					currentData = (ProgressData)serializer.Deserialize(reader);
				}
			}
			else
			{
				currentData = new ProgressData();
			}

			currentData.Init();
		}

		public void SaveData()
		{
			// XmlWriter.Create replaces any existing file at the path.
			using (XmlWriter writer = XmlWriter.Create(Filename))
			{
				serializer.Serialize(writer, currentData);
			}

			BaseGame.AddBanner("Saving Progress Tracker!");
		}
		public void Update()
		{
			// While text is being entered, no other shortcut is handled, so typed letters do not
			// trigger commands.
			if(enteringName || enteringBlock)
			{
				enterName.Update();
				if(enterName.ReadyToGo)
				{
					if(enteringBlock)
					{
						enteringBlock = false;
						selectedTask.SetBlock(enterName.currentName);
					}
					else if(enteringName)
					{
						enteringName = false;
						selectedTask.SetName(enterName.currentName);
					}
				}
			}
			else
			{
				if(BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
				{
					SaveData();
				}
			
				if(editingUpdates)
				{
					UpdateEditingUpdates();
				}
				else
				{
					totalDrawnHeight = currentData.maintask.GetTotalDrawnHeight();
					// The scroll bar only takes input when the content is taller than the window
					// minus the margin. Example: a 480 px window scrolls once the tree exceeds 470
					// px, which is 16 or more visible rows.
					if(totalDrawnHeight > BaseGame.GameWindowHeight - yoffset)
					{
						scrollBar.Update(totalDrawnHeight, BaseGame.GameWindowHeight);
					}

					// && binds tighter than ||, so either Down without Alt or a downward wheel
					// step (a negative difference) moves the selection.
					if(BaseGame.WasKeyPressed_Old(Keys.Down) && !BaseGame.IsAltDown() || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
					{
						MoveDownList();
					}

					if(BaseGame.WasKeyPressed_Old(Keys.Up) && !BaseGame.IsAltDown() || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
					{
						MoveUpList();
					}

					// The hover was recorded by the previous Draw.
					if(mousePreviewTask != null && BaseGame.mouseInput.mouseLeftClickedOnScreen)
					{
						selectedTask = mousePreviewTask;
					}

					if(BaseGame.WasKeyPressed_Old(Keys.F3))
					{
						editingUpdates = true;
					}

					if(selectedTask != null)
					{
						// The click above has already selected the hovered row, so clicking the +
						// on any collapsed task selects and expands it in one frame.
						if(selectedTask.IsMouseOverExpand() && BaseGame.mouseInput.mouseLeftClickedOnScreen)
						{
							selectedTask.Expanded = true;
						}

						// Alt+Left collapses the selection if it has expanded children. Otherwise
						// it moves to the parent and collapses that.
						if(BaseGame.WasKeyPressed_Old(Keys.Left) && BaseGame.IsAltDown())
						{
							if (selectedTask.HasSubtasks() && selectedTask.Expanded)
							{
								selectedTask.Expanded = false;
							}
							else if (selectedTask.parent != null)
							{
								selectedTask = selectedTask.parent;
								selectedTask.Expanded = false;
							}
						}

						if(BaseGame.WasKeyPressed_Old(Keys.Right) && BaseGame.IsAltDown())
						{
							if(selectedTask.HasSubtasks())
							{
								selectedTask.Expanded = true;
							}
						}

						// Alt+Up and Alt+Down reorder among siblings. The root has no parent and
						// stays in place.
						if(BaseGame.WasKeyPressed_Old(Keys.Up) && BaseGame.IsAltDown())
						{
							if(selectedTask.parent != null)
							{
								selectedTask.parent.MoveTaskUp(selectedTask);
							}
						}

						if(BaseGame.WasKeyPressed_Old(Keys.Down) && BaseGame.IsAltDown())
						{
							if(selectedTask.parent != null)
							{
								selectedTask.parent.MoveTaskDown(selectedTask);
							}
						}

						if(BaseGame.WasKeyPressed_Old(Keys.B) && BaseGame.IsCtrlDown())
						{
							enterName.EnterMode(string.IsNullOrEmpty(selectedTask.Blocked) ? "" : selectedTask.Blocked);
							enteringBlock = true;
						}

						if (BaseGame.WasKeyPressed_Old(Keys.NumPad1))
						{
							selectedTask.SetStatus(ProgressStatus.TODO);
						}

						if (BaseGame.WasKeyPressed_Old(Keys.NumPad2))
						{
							selectedTask.SetStatus(ProgressStatus.INPROGRESS);
						}

						if (BaseGame.WasKeyPressed_Old(Keys.NumPad3))
						{
							selectedTask.SetStatus(ProgressStatus.DONE);
						}

						// Adds a child, selects it and opens the rename prompt at once.
						if (BaseGame.WasKeyPressed_Old(Keys.OemPlus)) //+
						{
							selectedTask.AddSubTask("NewTask");
							selectedTask = selectedTask.subtasks.Last();
							EditName();
						}

						// Inserts a sibling after the selection. This is skipped for the root,
						// which has no siblings.
						if (BaseGame.WasKeyPressed_Old(Keys.Enter) && selectedTask.parent != null)
						{
							selectedTask = selectedTask.parent.InsertSubTask("NewTask", selectedTask);
							EditName();
						}

						if (BaseGame.WasKeyPressed_Old(Keys.F2))
						{
							EditName();
						}

						// The selection moves up before removal so that it never points at a
						// detached task. The root cannot be deleted.
						if(BaseGame.WasKeyPressed_Old(Keys.Delete))
						{
							if (selectedTask.parent != null)
							{
								ProgressTask removeTask = selectedTask;
								MoveUpList();
								removeTask.parent.subtasks.Remove(removeTask);
							}
						}

						if(BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets)) //[
						{
							// The brackets step UpdateID within -1 to Count-1. With 2 updates,
							// pressing ] from -1 gives 0, then 1, and then it stays at 1. With no
							// updates, ] keeps it at -1.
							selectedTask.UpdateID = Math.Max(-1, selectedTask.UpdateID - 1);
						}

						if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets)) //]
						{
							selectedTask.UpdateID = Math.Min(currentData.updates.Count - 1, selectedTask.UpdateID + 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rename text is applied to updates[updateIdx] when the prompt finishes. Escape returns to
		/// the tree only when no rename is open.
		/// </summary>
		private void UpdateEditingUpdates()
		{
			if(enteringUpdateName)
			{
				enterName.Update();
				if(enterName.ReadyToGo)
				{
					enteringUpdateName = false;
					currentData.updates[updateIdx].Name = enterName.currentName;
				}
			}
			else
			{
				if(BaseGame.WasKeyPressed_Old(Keys.Escape))
				{
					editingUpdates = false;
				}

				if(BaseGame.WasKeyPressed_Old(Keys.Enter))
				{
					// Appends a default update, highlights it and opens its rename prompt.
					currentData.updates.Add(new ProgressUpdate());
					updateIdx = currentData.updates.Count - 1;
					EditUpdateName();
				}

				if(BaseGame.WasKeyPressed_Old(Keys.Down))
				{
					if(updateIdx < currentData.updates.Count - 1)
					{
						updateIdx++;
					}
				}

				if(BaseGame.WasKeyPressed_Old(Keys.Up))
				{
					if(updateIdx > 0)
					{
						updateIdx--;
					}
				}

				// The bound check stops F2 from opening a rename when the list is empty, where
				// updateIdx is 0 and Count is 0.
				if(BaseGame.WasKeyPressed_Old(Keys.F2) && updateIdx < currentData.updates.Count)
				{
					EditUpdateName();
				}
			}
		}

		private void EditUpdateName()
		{
			enterName.EnterMode(currentData.updates[updateIdx].Name);
			enteringUpdateName = true;
		}

		private void EditName()
		{
			enterName.EnterMode(selectedTask.Name);
			enteringName = true;
		}

		/// <summary>
		/// Moves in drawing order: into the first child when expanded, otherwise to the next row
		/// through GetNextTask. The selection stays put on the last row.
		/// </summary>
		void MoveDownList()
		{
			if (selectedTask == null)
			{
				selectedTask = currentData.maintask;
			}
			else
			{
				if (selectedTask.HasSubtasks() && selectedTask.Expanded)
				{
					selectedTask = selectedTask.subtasks[0];
				}
				else if (selectedTask.parent != null)
				{
					ProgressTask nextTask = selectedTask.parent.GetNextTask(selectedTask);
					if (nextTask != null)
					{
						selectedTask = nextTask;
					}
				}
			}
		}

		/// <summary>
		/// The reverse of MoveDownList: the previous sibling's last visible descendant, or the
		/// parent when there is no previous sibling. The root stays selected.
		/// </summary>
		void MoveUpList()
		{
			if (selectedTask == null)
			{
				selectedTask = currentData.maintask;
			}
			else
			{
				if(selectedTask == currentData.maintask)
				{
					return;
				}
				else if (selectedTask.parent != null)
				{
					ProgressTask previousTask = selectedTask.parent.GetPreviousTask(selectedTask);
					if (previousTask != null)
					{
						selectedTask = previousTask;
					}
					else
					{
						selectedTask = selectedTask.parent;
					}
				}
			}
		}

		public void Draw(BaseGame game)
		{
			game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.LightGray);

			if (editingUpdates)
			{
				DrawEditUpdates(game);
			}
			else
			{
				mousePreviewTask = null;
				// Starts the tree at the margin plus the scroll bar's pixel offset.
				currentData.maintask.Draw(game, 20, yoffset + scrollBar.OffsetPixels, selectedTask);

				if(totalDrawnHeight > BaseGame.GameWindowHeight - yoffset)
				{
					scrollBar.Draw(game, TextStyleEnum.BODY, null);
				}

				if (enteringName || enteringBlock)
				{
					enterName.Draw(game);
				}
			}
		}

		/// <summary>
		/// Rows are spaced 40 px apart starting at y=40, and the highlighted row gets a light gray
		/// box.
		/// </summary>
		void DrawEditUpdates(BaseGame game)
		{
			for (int i = 0; i < currentData.updates.Count; i++)
			{
				game.DrawStringInBox(currentData.updates[i].Name, new Vector2(10, 40 + i * 40), Color.White, updateIdx == i ? Color.LightGray : Color.Black, 5, null );
			}

			if (enteringUpdateName)
			{
				enterName.Draw(game);
			}
		}
	}
}
