using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s.Store{
	public class JuicePointsStore : StoreController {
	}
}
