/*
 * Keeps the coin balance as a ledger: Coins is never stored but recomputed as the starting balance
 * from GlobalSettings plus the signed amount of every transaction. AddCoins and UseCoins append
 * transactions and raise OnWalletBalanceUpdated. Merge unions another wallet's transactions by
 * UUID, so the same transaction is not counted twice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Tortavel.Kubiko.Data.PlayerData;
using Serialization;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData.Models;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Data.PlayerData.Models
{
	[SerializeAll]
	public class Wallet
	{
		private int _coins;
		private int _startBalance;
		private List<WalletTransaction> _transactions;
		/// <summary>
		/// Kept out of the saved data so subscribers are not serialized with the wallet.
		/// </summary>
		[DoNotSerialize]
		public event Action OnWalletBalanceUpdated;

		public Wallet()
		{
			_startBalance = GlobalSettings.Instance.StartCoinsBalance;
			_transactions = new List<WalletTransaction>();
		}

		public void Reset()
		{
		}

		public void Merge(Wallet wallet)
		{
			ZedLogger.Log("Merging wallets", LoggerContext.iCloud);

			// Unlike UseCoins, merging does not call PlayerDataManager.Save.
			for (int i=0; i< wallet.Transactions.Count; i++)
			{
				WalletTransaction transaction = wallet.Transactions[i];
				WalletTransaction parent = GetTransactionWithUUID(transaction.UUID);
				if (parent == null)
				{
					Transactions.Add(transaction);
				}else
				{
					parent.Merge(transaction);
				}
			}


			if (OnWalletBalanceUpdated != null)
			{
				OnWalletBalanceUpdated();
			}
		}

		private WalletTransaction GetTransactionWithUUID(string uuid)
		{
			for (int i=0; i< Transactions.Count; i++)
			{
				if (Transactions[i].UUID.Equals(uuid))
				{
					return Transactions[i];
				}
			}
			return null;
		}


		public void AddCoins(int amount, bool saveGame)
		{
			// Debit carries a +1 sign in WalletTransaction, so this adds to the balance; saving is
			// optional here.
			_transactions.Add(new WalletTransaction(amount, WalletTransactionType.Debit));
			if (saveGame)
			{
				PlayerDataManager.Instance.Save();
			}

			if (OnWalletBalanceUpdated != null)
			{
				OnWalletBalanceUpdated();
			}
		}

		/// <summary>
		/// Refuses without recording anything when the balance is short, and a successful spend
		/// always saves. Example: start 100, AddCoins(50) then UseCoins(30) leaves 120.
		/// </summary>
		public bool UseCoins(int amount)
		{
			if (HasEnoughCoins(amount))
			{
				_transactions.Add(new WalletTransaction(amount, WalletTransactionType.Credit));
				PlayerDataManager.Instance.Save();

				if (OnWalletBalanceUpdated != null)
				{
					OnWalletBalanceUpdated();
				}
				return true;
			}
			return false;
		}

		public bool HasEnoughCoins(int amount)
		{
			return Coins >= amount;
		}

		public List<WalletTransaction> Transactions{ get { return _transactions; } }

		public int Coins
		{ 
			get
			{ 
				// Sums the whole ledger on every read, so the cost grows with the transaction
				// count.
				int coins = _startBalance;

				foreach (WalletTransaction transaction in _transactions)
				{
					coins += transaction.Amount;
				}
				return coins;
			}
		}
	}
}
