namespace OriginalGame
{
	/// <summary>
	/// What a diamond bonus buys: a permanent multiplier or a time warp.
	/// </summary>
	public enum IAPBonusType
	{
		MULTIPLIER,
		BOOSTER
	}
}
