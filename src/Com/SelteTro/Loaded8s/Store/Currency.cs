namespace Com.SelteTro.Loaded8s.Store
{
	/// <summary>
	/// What a store's prices are paid in: yonies, juice points, or real money through the app
	/// store.
	/// </summary>
	public enum Currency
	{
		Yonies,
		JP,
		RealMoney
	}

	public delegate void ShopClickedEvent(StoreController store);
}
