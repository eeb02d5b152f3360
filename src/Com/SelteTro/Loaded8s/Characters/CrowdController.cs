/*
 * Gives a scene's crowd its identities. One child of this object is picked at random as the active
 * scenario and the rest are deactivated. Each Character under that scenario that accepts a player
 * gets a real player from the network, or a bot name from a text resource. The name list is static
 * and is loaded by the first Awake. Start shows the loading indicator, waits through
 * VCo.WaitForFlag on the network controller's loggedIn flag, and asks for as many random players
 * as the scenario has children. It hides the indicator after populating, or at once when there is
 * no scenario.
 */
#pragma warning disable 0649
using System.Collections.Generic;
using UnityEngine;

namespace Com.SelteTro.Loaded8s.Characters {
    public class CrowdController : MonoBehaviour {

        /// <summary>
        /// Shared by all instances and null until Init loads it.
        /// </summary>
        static List<string> names;

        bool initialized;
        bool initializing;

        private enum Token {
            NAME
		}
		private static void Init() {
            // Once the list exists, later calls return at once.
            if(names != null) {
                return;
			}

            Tokenizer<Token> tokenizer;
            tokenizer = new Tokenizer<Token>();
            // The rule matches runs of ASCII letters and digits, and every NAME token found is
            // added to the list as a name.
            tokenizer.AddRule(new Tokenizer<Token>.Rule("[a-zA-Z0-9]+", Token.NAME));

            TextAsset file = Resources.Load<TextAsset>("BotNames");
            tokenizer.Load(file.text);

            names = new List<string>();

            while (tokenizer.NextToken()) {
                names.Add(tokenizer.currentToken.value);
            }
		}

        private void Awake() {
            Init();
		}

		private void Start() {
            Toolbox.loading.ShowLoading();

            StartCoroutine(VCo.WaitForFlag(() => {
                return !GameController.Instance.networkController.loggedIn;
            }, () => {
                GameObject scenario = SelectRandomScenario();

                if(scenario != null) {
                    // The count includes every child of the scenario, not only Characters that
                    // accept a player.
                    GameController.Instance.networkController.GetRandomPlayers(scenario.transform.childCount, response => {
                        List<GetPlayersResponse.Player> players;

                        // On any error the list is empty, so every receiving character gets a bot.
                        if (response.error == ErrorType.ALL_FINE) {
                            players = new List<GetPlayersResponse.Player>(response.players);
                        } else {
                            players = new List<GetPlayersResponse.Player>();
                        }

                        PopulateCharacters(scenario.transform, players);

                        Toolbox.loading.HideLoading();
                    });
                } else {
                    Toolbox.loading.HideLoading();
                }
            }));
        }

        GameObject SelectRandomScenario() {
            if (transform.childCount > 0) {
                // The integer Range excludes its upper bound: 0 to childCount - 1.
                int index = Random.Range(0, transform.childCount);

                GameObject found = null;

                for (int i = 0; i < transform.childCount; i++) {
                    if (i != index) {
                        transform.GetChild(i).gameObject.SetActive(false);
                    } else {
                        found = transform.GetChild(i).gameObject;
                        found.SetActive(true);
                    }
                }

                return found;
            }
            return null;
		}

        void PopulateCharacters(Transform scenario, List<GetPlayersResponse.Player> players) {
            for (int i = 0; i < scenario.transform.childCount; i++) {
                Character c = scenario.transform.GetChild(i).gameObject.GetComponent<Character>();
                if (c != null) {
                    if (c.recievePlayer) {
                        GetPlayersResponse.Player p = null;

                        // The player list is consumed: each pick is removed so no player appears
                        // twice. Once the list is empty, bots fill in with a level from 0 to 99
                        // and a random name, and those names may repeat.
                        if(players.Count > 0) {
                            int picked = Random.Range(0, players.Count);
                            p = players[picked];
                            players.RemoveAt(picked);
                        } else {
                            p = new GetPlayersResponse.Player(Random.Range(0, 100), names[Random.Range(0, names.Count)], null);
                        }

                        // A player without a display name is also replaced by a bot.
                        if(p.displayName == null) {
                            p = new GetPlayersResponse.Player(Random.Range(0, 100), names[Random.Range(0, names.Count)], null);
                        }

                        AvatarController.MyAvatar avatar;

                        // A missing avatar id, or one the AvatarController doesn't know, falls
                        // back to a random avatar.
                        if(p.avatar == null) {
                            avatar = AvatarController.Instance.GetRandomAvatar();
                        } else {
                            avatar = AvatarController.Instance.GetAvatar(p.avatar);

                            if(avatar == null) {
                                avatar = AvatarController.Instance.GetRandomAvatar();
                            }
                        }

                        // The prefab is passed only for characters with randomModel set. Otherwise
                        // the model stays as it is.
                        c.Populate(p.level, p.displayName, avatar.sprite, avatar.male, c.randomModel ? avatar.prefab : null);
                    } else {
                        c.RemoveBubble();
                    }
                }
            }
        }
    }
}
