/*
 * Gives the scene its dawn, day or night look: skybox material, fog color, one of three light
 * groups, and optionally the water material's reflection cubemap and its rotation. Start turns all
 * three light groups off and then applies either the game's current time of day or the inspector
 * state when overrideTime is set. The three setters can also be run from the component's context
 * menu in the editor.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s {
    public class TimeOfDayController : MonoBehaviour {
        public Material dawn;
        public Material day;
        public Material night;

        public Color colorDawn;
        public Color colorDay;
        public Color colorNight;

        public GameObject lightsDawn;
        public GameObject lightsNoon;
        public GameObject lightsNight;

        public Material waterMaterial;
        public Cubemap dawnCube;
        public float dawnRotation;
        public Cubemap dayCube;
        public float dayRotation;
        public Cubemap nightCube;
        public float nightRotation;

        public bool overrideTime;
        public SceneController.DayTime state;

        void Start() {
            // Clearing all groups first leaves exactly one group active after Start.
            lightsDawn.SetActive(false);
            lightsNoon.SetActive(false);
            lightsNight.SetActive(false);

            if (!overrideTime) {
                SetState(GameController.Instance.currentDayTime);
            } else {
                SetState(state);
            }
        }

        private void SetState(SceneController.DayTime state) {
            // A value other than the three cases changes nothing.
            switch (state) {
                case SceneController.DayTime.DAWN:
                    SetDawn();
                    break;
                case SceneController.DayTime.DAY:
                    SetDay();
                    break;
                case SceneController.DayTime.NIGHT:
                    SetNight();
                    break;
            }
        }

        /// <summary>
        /// The context-menu setters don't turn off the other groups, so running two of them in a
        /// row leaves both light groups active.
        /// </summary>
        [ContextMenu("Day")]
        void SetDay() {
            RenderSettings.skybox = day;
            RenderSettings.fogColor = colorDay;
            lightsNoon.SetActive(true);

            // The water material is optional. When set, it gets the matching cubemap and rotation
            // through the "_SkyBox" and "_SkyBoxRotation" shader properties.
            if(waterMaterial != null) {
                waterMaterial.SetTexture("_SkyBox", dayCube);
                waterMaterial.SetFloat("_SkyBoxRotation", dayRotation);
            }
        }

        [ContextMenu("Dawn")]
        void SetDawn() {
            RenderSettings.skybox = dawn;
            RenderSettings.fogColor = colorDawn;
            lightsDawn.SetActive(true);

            if (waterMaterial != null) {
                waterMaterial.SetTexture("_SkyBox", dawnCube);
                waterMaterial.SetFloat("_SkyBoxRotation", dawnRotation);
            }
        }

        [ContextMenu("Night")]
        void SetNight() {
            RenderSettings.skybox = night;
            RenderSettings.fogColor = colorNight;
            lightsNight.SetActive(true);

            if (waterMaterial != null) {
                waterMaterial.SetTexture("_SkyBox", nightCube);
                waterMaterial.SetFloat("_SkyBoxRotation", nightRotation);
            }
        }
    }
}
