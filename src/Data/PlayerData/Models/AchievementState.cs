/*
 * Serializable record of one achievement: its id, a one-way unlocked flag and a GUID string
 * created for each new instance. Merge leaves this instance unchanged.
 */
using UnityEngine;
using Tortavel.ToolKit;
using Serialization;
using System;

namespace Tortavel.Kubiko.Data.PlayerData.Models
{
	[SerializeAll]
	public class AchievementState : ISyncModelInterface<AchievementState>
	{
		private string _uuid;

		private int _id;
		private bool _unlocked;

		public AchievementState()
		{
			_unlocked = false;
			_uuid = Guid.NewGuid().ToString();
		}

		public AchievementState(int id) : this()
		{
			_id = id;
		}

		public void Merge(AchievementState data)
		{
		}

		public void Unlock()
		{
			_unlocked = true;
		}

		public bool Unlocked{get { return _unlocked; } }

		public int ID{ get{ return _id; } }

		public string UUID { get { return _uuid; } }
	}
}
