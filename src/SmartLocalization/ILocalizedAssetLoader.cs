using UnityEngine;

namespace SmartLocalization
{
	/// <summary>
	/// Interface for ILocalizedAssetLoader to implement for asset loading.
	/// </summary>
	interface ILocalizedAssetLoader
	{
		/// <summary>
		/// Load concrete asset from Resources by key (filename) and language.
		/// </summary>
		/// <param name="assetKey">Name of asset to load in Resources folder.</param>
		/// <param name="languageCode">Language code of target language to load from.</param>
		T LoadAsset<T>(string assetKey, string languageCode) where T : Object;		
	}
}
