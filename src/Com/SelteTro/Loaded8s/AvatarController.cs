using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// The avatars the game knows, by id. Ids ending in "m" are male; "a1m" and "a1f" are the
    /// default male and female avatars that the sprite and model lookups fall back to.
    /// </summary>
    public class AvatarController : MonoBehaviour
    {
        [System.Serializable]
        public class MyAvatar
        {
            public string id;
            public Sprite sprite;
            public bool male;
            public Characters.Character prefab;
        }

        public const string DefaultMale = "a1m";
        public const string DefaultFemale = "a1f";

        public static AvatarController Instance { get; private set; }

        public List<MyAvatar> avatars = new List<MyAvatar>();

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;

            // The gender always follows the id, as the profile screens read it.
            foreach (MyAvatar avatar in avatars)
            {
                avatar.male = IsMale(avatar.id);
            }
        }

        private void Start()
        {
            if (Instance == this) Toolbox.game.DoOnGameReset(() => { Instance = null; });
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Null when the id is unknown.
        /// </summary>
        public MyAvatar GetAvatar(string id)
        {
            if (id == null)
            {
                return null;
            }
            foreach (MyAvatar avatar in avatars)
            {
                if (avatar.id == id)
                {
                    return avatar;
                }
            }
            return null;
        }

        public MyAvatar GetRandomAvatar()
        {
            if (avatars.Count == 0)
            {
                return null;
            }
            return avatars[Random.Range(0, avatars.Count)];
        }

        /// <summary>
        /// An unknown id gives the default avatar's sprite of the same gender.
        /// </summary>
        public Sprite GetSprite(string id)
        {
            MyAvatar avatar = GetAvatarOrDefault(id);
            return avatar != null ? avatar.sprite : null;
        }

        /// <summary>
        /// An unknown id gives the default avatar's model of the same gender.
        /// </summary>
        public Characters.Character GetPrefab(string id)
        {
            MyAvatar avatar = GetAvatarOrDefault(id);
            return avatar != null ? avatar.prefab : null;
        }

        private MyAvatar GetAvatarOrDefault(string id)
        {
            MyAvatar avatar = GetAvatar(id);
            if (avatar == null)
            {
                avatar = GetAvatar(IsMale(id) ? DefaultMale : DefaultFemale);
            }
            return avatar;
        }

        private static bool IsMale(string id)
        {
            return id != null && id.EndsWith("m");
        }
    }
}
