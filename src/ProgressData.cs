/*
 * Holds the saved progress tree. It has one root task and a list of named updates that tasks refer
 * to by index, and Init restores the parent links that XML does not store.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MonoProtoFramework
{
	public class ProgressData
	{
		public ProgressTask maintask;

		//day we estimate things will change
		public List<ProgressUpdate> updates;

		public ProgressData()
		{
			maintask = new ProgressTask("Master");
			updates = new List<ProgressUpdate>();
		}

		internal void Init()
		{
			maintask.PopulateParent();
		}
	}

	public class ProgressUpdate
	{
		public string Name = "UpdateName";

		public DateTime estimatedEndDate;

		public ProgressUpdate()
		{

		}
	}
}
