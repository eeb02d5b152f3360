/*
 * Keeps the local player's profile and progress and refreshes it from server responses. UpdateData
 * passes the response's raw dictionary to InternalUpdateData. That method lets the serializer fill
 * matching fields, then merges purchases into itemList, reads yonies and merges flags key by key.
 * Whatever arrived, missing values then get defaults for the name, item list, city, locations,
 * avatar and tutorial state, so even a null response leaves those fields set. GetFlag reads the
 * merged flags.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Com.SelteTro.Loaded8s.Achievements;

namespace Com.SelteTro.Loaded8s
{
    [Serializable]
    public class PlayerData
    {
        /// <summary>
        /// One bool per area. All are false in the instance InternalUpdateData creates when none
        /// was deserialized.
        /// </summary>
        [Serializable]
        public class TutState
        {
            public bool apartment;
            public bool shop;
            public bool city;
            public bool casino;
            public bool game;
        }

        public string displayName;
        public int level;
        public int experience;
        public int myYonies;
        public ItemList itemList;
        public bool tutorial;
        public int juicePoints;
        public City currentCity;
        public Location currentLocation;
        public Location lastCasino;
        public int teamId;
        public long teamExperienceContribution;
        public int rank;
        public string avatar;

        public TutState subTutorial;
        public bool levelUp;
        public bool eligableForBonus;
        /// <summary>
        /// Merged across updates, so keys absent from a later response keep their old values.
        /// </summary>
        public Dictionary<string, bool> flags;

        public Dictionary<AchievementsKey, AchievementStatus> achievements;

        public PlayerData()
        {
        }
        public void UpdateData( PlayerDataResponse response )
        {
            if ( response != null )
            {
                InternalUpdateData( response.rawData );
            }
            else
            {
                InternalUpdateData( null );
            }
        }
        /// <summary>
        /// A null dictionary skips every merge but still applies the defaults at the end.
        /// </summary>
        private void InternalUpdateData( IDictionary dataDict )
        {
            if (dataDict != null)
            {
                // Runs before the merges below, so their values take precedence for purchases,
                // yonies and flags.
                Serialization.Serializer.Deserialize (GetType (), dataDict, this);

				// An existing itemList keeps its items and gains the new purchases instead of
				// being replaced.
				if (dataDict.Contains ("purchases"))
				{
					if (itemList == null)
					{
                        itemList = new ItemList( dataDict["purchases"] as IDictionary );
					}
					else
					{
                        itemList.AddItems( dataDict["purchases"] as IDictionary );
					}
				}

				if (dataDict.Contains ("yonies"))
				{
					myYonies = Convert.ToInt32 (dataDict ["yonies"]);
                }

                if(flags == null)
                {
                    flags = new Dictionary<string, bool>();
                }

                if(dataDict.Contains("flags"))
                {
                    IDictionary flagDict = dataDict["flags"] as IDictionary;
                    foreach(object key in flagDict.Keys)
                    {
                        string flagName = key.ToString();
                        if(flags.ContainsKey(flagName))
                        {
                            // For example, flags {a:true} merged with response flags {a:false,
                            // b:true} gives {a:false, b:true}.
                            flags[flagName] = Convert.ToBoolean(flagDict[flagName]);
                        }
                        else
                        {
                            flags.Add(flagName, Convert.ToBoolean(flagDict[flagName]));
                        }
                    }
                }
            }

            // Defaults apply even for a null response. For example, currentCity None becomes
            // NewYork and currentLocation None becomes City.
            if (displayName == null) displayName = "None";
			if (itemList == null) itemList = new ItemList ();
            if(currentCity == City.None) currentCity = City.NewYork;
            if(currentLocation == Location.None) currentLocation = Location.City;
            if(lastCasino == Location.None) lastCasino = Location.BannanaKabanna;

            // AvatarController.Instance must exist whenever the avatar is missing.
            if (string.IsNullOrEmpty(avatar))
            {
                avatar = AvatarController.Instance.GetRandomAvatar().id;
            }

            if (subTutorial == null)
            {
                subTutorial = new TutState();
            }
        }
        public override string ToString( )
        {
            return Serialization.Serializer.Serialize (this);
        }
		
        /// <summary>
        /// Unknown names return false. flags must be non-null, and InternalUpdateData ensures that
        /// only when it received a dictionary.
        /// </summary>
        public bool GetFlag(string name)
        {
            if (flags.ContainsKey(name))
            {
                UnityEngine.Debug.Log ("Flags Dictionary found the key!");
                return flags[name];
            }
            else
            {
                UnityEngine.Debug.Log("Flags Dictionary does not contain key!");
                return false;
            }
        }
    }
}
