/*
 * The two directions a wallet transaction moves currency: debit or credit.
 */
namespace Tortavel.Kubiko.Data.PlayerData.Models
{
	public enum WalletTransactionType
	{
		Debit,
		Credit
	}
}
