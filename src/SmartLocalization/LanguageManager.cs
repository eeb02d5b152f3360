using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization
{
	/// <summary>
	/// On Change Language event delegate for callbacks.
	/// </summary>
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
	
	// HELPER ENUM
	
	public enum LocalizedObjectType
	{
		/// <summary>
		/// Values are implicit integers from 0 to 6, so reordering changes any stored or serialized
		/// number.
		/// </summary>
		STRING,
		GAME_OBJECT,
		AUDIO,
		TEXTURE,
		TEXT_ASSET,
		FONT,
		INVALID
	};
}
