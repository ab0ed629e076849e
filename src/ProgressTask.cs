/*
 * A task tree node that draws itself and its expanded children as stacked rows, and supports
 * moving through, reordering and inserting among siblings. Draw works depth-first, and each call
 * returns the y just below everything it drew. GetTotalDrawnHeight computes the same stacking
 * without drawing. Parent links are not serialized, so PopulateParent must run after loading
 * before navigation, insertion or deletion can use them. Renaming or changing status stamps
 * lastUpdatedDate with today's date.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace MonoProtoFramework
{
	public class ProgressTask
	{
		public string Name = "Test";
		public ProgressStatus status = ProgressStatus.TODO;
		public List<ProgressTask> subtasks;

		public DateTime lastUpdatedDate;
		
		public string Blocked;

		/// <summary>
		/// Left out of the XML because each child points back to its parent. PopulateParent
		/// rebuilds it after loading.
		/// </summary>
		[XmlIgnore]
		public ProgressTask parent;

		//The Day we estimate that this task should be done
		public int UpdateID = -1;

		/// <summary>
		/// Not saved, so every loaded task starts expanded.
		/// </summary>
		[XmlIgnore]
		public bool Expanded = true;
		/// <summary>
		/// Set during Draw and read by IsMouseOverExpand, so it reflects the last drawn frame.
		/// </summary>
		bool MouseOverExpand = false;

		static int TASK_HEIGHT = 30;

		/// <summary>
		/// The serializer calls this and then overwrites the fields, including the date stamped
		/// here, with the stored values.
		/// </summary>
		public ProgressTask()
		{
			// Empty Constructor for Serializing
			UpdateDate();
		}

		public ProgressTask(string n)
		{
			Name = n;
			UpdateDate();
		}

		internal void AddSubTask(string name)
		{
			if (subtasks == null)
			{
				subtasks = new List<ProgressTask>();
			}

			subtasks.Add(new ProgressTask(name) { parent = this }) ;
		}

		public void UpdateDate()
		{
			lastUpdatedDate = DateTime.Now.Date;
		}

		/// <summary>
		/// Children are indented 50 px and drawn below this row. Example: a root at y=10 with two
		/// expanded leaf children draws rows at 10, 40 and 70 and returns 100. Once yoffset passes
		/// the window bottom, a row returns without drawing, and so do all the rows after it.
		/// </summary>
		internal int Draw(BaseGame game, int xoffset, int yoffset, ProgressTask selectedTask)
		{
			if(yoffset > BaseGame.GameWindowHeight)
			{
				return yoffset;
			}

			Rectangle nameRect = new Rectangle(xoffset, yoffset, 600 - xoffset, TASK_HEIGHT);
			game.DrawColoredRectangle(nameRect, string.IsNullOrEmpty(Blocked)? Color.Black : Color.Red);
			game.DrawString(Name, new Vector2(xoffset + 10, yoffset + 5), Color.White);

			//Color box to show status
			game.DrawColoredRectangle(new Rectangle(xoffset - 20, yoffset, 20, TASK_HEIGHT), GetStatusColor());

			if(HasSubtasks())
			{
				game.DrawSmallString(GetCompletedPercent(), new Vector2(xoffset + BaseGame.GetStringWidth(Name) + 20, yoffset + 10), Color.White);

				// The blocked count is shown only on non-root tasks that have children. It counts
				// this task and every descendant, collapsed or not.
				if(parent != null)
				{
					int blocked = GetBlockedTasks();
					if(blocked > 0)
					{
						game.DrawString("!" + blocked, new Vector2(xoffset - 18, yoffset + 4), Color.Red, GlobalFonts.CleanPixelFont);
					}
				}
			}

			// The hover test checks only Y, so the whole row counts. The last row drawn under the
			// cursor becomes mousePreviewTask.
			if (BaseGame.mouseInput.MousePosition.Y > yoffset && BaseGame.mouseInput.MousePosition.Y < yoffset + TASK_HEIGHT)
			{
				game.DrawRectOutline(Color.White, nameRect, 2);
				ProgressTracker.mousePreviewTask = this;
			}

			if(selectedTask == this)
			{
				game.DrawRectOutline(Color.Gold, nameRect, 2);
			}

			if(!string.IsNullOrEmpty(Blocked))
			{
				game.DrawString(Blocked, new Vector2(620, yoffset + 5), Color.Black);
			}

			// UpdateID indexes currentData.updates, and -1 means no update is assigned.
			if (UpdateID > -1)
			{
				game.DrawStringInBox(ProgressTracker.currentData.updates[UpdateID].Name, new Vector2(xoffset + 400, yoffset), Color.White, Color.Lavender, 5, null);
			}

			if(Expanded == false)
			{
				// The box's return value is kept for IsMouseOverExpand, which the tracker uses to
				// expand a collapsed task on click.
				MouseOverExpand = game.DrawStringInBox("+", new Vector2(xoffset + 240, yoffset + 2), Color.White, Color.DarkGray, 2, null);
			}


			yoffset += TASK_HEIGHT;

			if (subtasks != null && Expanded == true)
			{
				foreach(ProgressTask task in subtasks)
				{
					yoffset = task.Draw(game, xoffset + 50, yoffset, selectedTask);
				}
			}

			return yoffset;
		}

		/// <summary>
		/// Counts this task and all descendants whose Blocked text is non-empty.
		/// </summary>
		int GetBlockedTasks()
		{
			int blocked = 0;
			if(!string.IsNullOrEmpty(Blocked))
			{
				blocked++;
			}

			if(HasSubtasks())
			{
				foreach(ProgressTask task in subtasks)
				{
					blocked += task.GetBlockedTasks();
				}
			}

			return blocked;
		}

		Color GetStatusColor()
		{
			switch (status)
			{
				case ProgressStatus.TODO:
					return Color.PaleVioletRed;
				case ProgressStatus.INPROGRESS:
					return Color.LightGoldenrodYellow;
				case ProgressStatus.DONE:
					return Color.LightGreen;
			}

			//return an error color
			return Color.Black;
		}

		/// <summary>
		/// Called only when HasSubtasks is true, so Count is at least 1 and the division is safe.
		/// Example: 2 of 3 done gives "2/3 (66.67%)".
		/// </summary>
		string GetCompletedPercent()
		{
			int complete = 0;

			for (int i = 0; i < subtasks.Count; i++)
			{
				if(subtasks[i].status == ProgressStatus.DONE)
				{
					complete++;
				}
			}

			return complete + "/" + subtasks.Count + " (" + ((float)complete / (float)subtasks.Count * 100).ToString("N2") + "%)";
		}

		/// <summary>
		/// Called on the parent with one of its children. Returns the next sibling, or, if the
		/// child is last, asks the grandparent for the sibling after this task, and so on upward.
		/// Returns null once the root is reached.
		/// </summary>
		internal ProgressTask GetNextTask(ProgressTask selectedTask)
		{
			if (subtasks.Count > 0 && (subtasks.IndexOf(selectedTask) != subtasks.Count - 1))
			{
				return subtasks[subtasks.IndexOf(selectedTask) + 1];
			}
			else if(parent != null)
			{
				return parent.GetNextTask(this);
			}

			return null;
		}

		/// <summary>
		/// Returns the last visible descendant of the previous sibling, which is the row drawn just
		/// above selectedTask. Returns null for the first child, and the caller then selects the
		/// parent.
		/// </summary>
		internal ProgressTask GetPreviousTask(ProgressTask selectedTask)
		{
			if (subtasks.Count > 0 && (subtasks.IndexOf(selectedTask) > 0))
			{
				return subtasks[subtasks.IndexOf(selectedTask) - 1].GetLastTask();
			}
			
			return null;
		}

		/// <summary>
		/// Follows the last child down through expanded tasks only, matching what is drawn.
		/// </summary>
		internal ProgressTask GetLastTask()
		{
			if(HasSubtasks() && Expanded)
			{
				return subtasks.Last().GetLastTask();
			}
			else
			{
				return this;
			}
		}

		internal void SetName(string currentName)
		{
			Name = currentName;
			UpdateDate();
		}

		internal void SetStatus(ProgressStatus newStatus)
		{
			status = newStatus;
			UpdateDate();
		}

		internal void PopulateParent()
		{
			if(subtasks != null)
			{
				for (int i = 0; i < subtasks.Count; i++)
				{
					subtasks[i].parent = this;
					subtasks[i].PopulateParent();
				}
			}
		}

		/// <summary>
		/// Inserts the new task right after selectedTask. If selectedTask is the last child, the
		/// task is appended instead and GetLastTask's result is returned.
		/// </summary>
		internal ProgressTask InsertSubTask(string taskname, ProgressTask selectedTask)
		{
			int idx = subtasks.IndexOf(selectedTask);
			if(idx < subtasks.Count - 1)
			{
				subtasks.Insert(idx + 1, new ProgressTask(taskname) { parent = this } );

				return subtasks[idx + 1];
			}
			else
			{
				AddSubTask(taskname);

				return GetLastTask();
			}


		}

		internal bool HasSubtasks()
		{
			return subtasks != null && subtasks.Count > 0;
		}

		/// <summary>
		/// Does nothing for the first child.
		/// </summary>
		internal void MoveTaskUp(ProgressTask selectedTask)
		{
			int idx = subtasks.IndexOf(selectedTask);
			if(idx > 0)
			{
				subtasks.Remove(selectedTask);
				subtasks.Insert(idx - 1, selectedTask);
			}
		}

		/// <summary>
		/// Example: for [A,B,C], moving A removes it to give [B,C], then inserts it at 1 to give
		/// [B,A,C].
		/// </summary>
		internal void MoveTaskDown(ProgressTask selectedTask)
		{
			int idx = subtasks.IndexOf(selectedTask);
			if (idx < subtasks.Count - 1)
			{
				subtasks.Remove(selectedTask);
				subtasks.Insert(idx + 1, selectedTask);
			}
		}

		internal void SetBlock(string currentName)
		{
			Blocked = currentName;
		}

		internal bool IsMouseOverExpand()
		{
			return !Expanded && MouseOverExpand;
		}

		/// <summary>
		/// Uses the same 30 px per visible row as Draw but ignores the window cutoff. A root with
		/// two expanded leaf children gives 90.
		/// </summary>
		internal int GetTotalDrawnHeight()
		{
			int height = TASK_HEIGHT;

			if(HasSubtasks() && Expanded)
			{
				for (int i = 0; i < subtasks.Count; i++)
				{
					height += subtasks[i].GetTotalDrawnHeight();
				}
			}

			return height;
		}
	}
}
