namespace OriginalGame
{
	/// <summary>
	/// The diamond packs sold in the shop.
	/// </summary>
	public enum AvailableIAP
	{
		DEFAULT,
		Diamonds_20,
		Diamonds_55,
		Diamonds_115,
		Diamonds_240,
		Diamonds_625,
		Diamonds_1300
	}
}
