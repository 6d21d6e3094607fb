/*
 * One signed ledger entry with a GUID used for merging. The amount is stored as given and the
 * transaction type as a sign, Debit +1 and Credit -1, so Amount returns -30 for a Credit of 30.
 */
using UnityEngine;
using Tortavel.ToolKit;
using Serialization;
using System;

namespace Tortavel.Kubiko.Data.PlayerData.Models
{
	[SerializeAll]
	public class WalletTransaction : ISyncModelInterface<WalletTransaction>
	{
		private string _uuid;

		private int _amount;
		private int _type;
		/// <summary>
		/// Leaves the UUID null and the sign 0, so Amount reads 0 for an instance built this way.
		/// </summary>
		public WalletTransaction(){}

		public WalletTransaction(int amount, WalletTransactionType type)
		{
			_uuid = Guid.NewGuid().ToString();

			_amount = amount;

			switch(type)
			{
			case WalletTransactionType.Debit:
				_type = 1;
				break;
			case WalletTransactionType.Credit:
				_type = -1;
				break;
			}
		}

		public void Merge(WalletTransaction data)
		{

		}

		public string UUID { get { return _uuid; } }

		public int Amount { get { return _amount*_type; } }
	}
}
