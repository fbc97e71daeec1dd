/*
 * Defines one-letter string codes for payment types as constants on a struct.
 */
namespace Generic
{
	/// <summary>
	/// Holds only constants, so its instances carry no data.
	/// </summary>
	public struct PaymentType
	{
		public const string Cash = "C";
		public const string Cheque = "Q";
		public const string CreditCard = "R";
		public const string Tab = "T";
		public const string InShop = "S";
		public const string Voucher = "V";
	}
}
