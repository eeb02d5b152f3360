using System;

namespace Com.SelteTro.Loaded8s.Map {
/// <summary>
/// A flight or train ride from a city, as the init data lists it; Cost is in yonies.
/// </summary>
[Serializable]
public class DestinationData {

	public int Cost;
}

/// <summary>
/// A casino of a city, named by its Location (CityModel.DefaultCasino uses the same names).
/// </summary>
[Serializable]
public class CasinoData {

	public Location Id;
	public string Name;
}

/// <summary>
/// A bar of a city, named by its Location.
/// </summary>
[Serializable]
public class BarData {

	public Location Id;
	public string Name;
}
}
