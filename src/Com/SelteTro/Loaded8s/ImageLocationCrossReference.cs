/*
 * An asset created from the editor menu that lists the locked and unlocked icon pair for each
 * Location, which CityController indexes in Awake.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s {
    [CreateAssetMenu(fileName = "ImageLocationCrossReference", menuName = "Create ImageLocationCrossReference")]
    public class ImageLocationCrossReference : ScriptableObject {
        public CityController.LocationData[] locationArray;
    }
}
