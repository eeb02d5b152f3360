/*
 * Moves a NavMesh agent through a looping list of sequence blocks: walk through points, stand with
 * an optional animation flag, or sit. It also feeds the agent's speed to the Animator, and it owns
 * a name bubble and a graphic that can be swapped. Awake decides whether the sequence drives the
 * character, and OnEnable then starts the first block. Each block calls DoNextAction again when it
 * ends, so the chain keeps itself running. Start hides the bubble and, for the player avatar,
 * swaps in the model of the player's chosen avatar. SwapGraphic carries the Animator parameters
 * and the current state over to the new model before destroying the old one.
 */
#pragma warning disable 0649
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Com.SelteTro.Loaded8s.Characters {
    [RequireComponent(typeof(NavMeshAgent))]
    [DisallowMultipleComponent]
    public class Character : AdvancedBehaviour {
        /// <summary>
        /// A null or empty list leaves the character unguided, so no block ever starts on its own.
        /// </summary>
        public List<SequenceBlock> sequence;
        /// <summary>
        /// CrowdController gives characters with this flag a player or bot identity and hides the
        /// bubble on all others.
        /// </summary>
        public bool recievePlayer;
        public bool playerAvatar;

        /// <summary>
        /// When true, CrowdController passes the avatar's prefab so that Populate swaps the model.
        /// </summary>
        public bool randomModel = true;

        public enum ActionType {
            Walk,
            Stand,
            Sit
        }
        /// <summary>
        /// Stand blocks pass these names through ToString as Animator bool parameter names, so each
        /// member other than None is expected to match a bool parameter in the controller.
        /// </summary>
        public enum Animation
		{
            None,
            Socialize,
            Play_Poker,
            Play_Slot_Machine,
            Lose_Game,
            Win_Game,
            Lose_Game_Loaded8s,
            Play_Ping_Pong,
        }

        private bool guidedBySequence;
        /// <summary>
        /// Index of the block to run next. DoNextAction wraps it to 0 once it reaches the list's
        /// count.
        /// </summary>
        private int currentSequenceIndex;

        [System.Serializable]
        public class SequenceBlock
		{
            public ActionType action;
            public Animation animation;
            public List<Vector3> points;
            public Character other;
            /// <summary>
            /// Time in seconds. For Stand and Sit, a value of 0 or less waits 2e9 seconds, which
            /// means the block effectively never ends.
            /// </summary>
            public float time = 1f;
		}

        /// <summary>
        /// Hash of the "speed" parameter, computed once in Awake.
        /// </summary>
        private int speedHash;

        private NavMeshAgent _agent;
        /// <summary>
        /// Found on first use and cached. RequireComponent makes sure the agent exists.
        /// </summary>
        private NavMeshAgent agent
		{
            get
			{
                if (_agent == null) {
                    _agent = GetComponent<NavMeshAgent>();
                } return _agent;
			}
		}

        private Animator _animator;
        /// <summary>
        /// The first Animator among the children, which belongs to the current graphic. SwapGraphic
        /// replaces this cache.
        /// </summary>
        private Animator animator
		{
            get
			{
                if (_animator == null)
				{
                    _animator = GetComponentInChildren<Animator>();
                } return _animator;
			}
		}

        private CharacterBubble _bubble;
        /// <summary>
        /// On first access this always instantiates a fresh "Avatar Bubble" prefab from Resources
        /// and parents it with its local transform kept. It destroys any bubble already among the
        /// children, so the character ends up with the new instance only.
        /// </summary>
        private CharacterBubble bubble
		{
            get
			{
                if (_bubble == null) {
                    _bubble = GetComponentInChildren<CharacterBubble>();
                    CharacterBubble prefab = Resources.Load<CharacterBubble>("Avatar Bubble");
                    GameObject newBubble = Instantiate(prefab.gameObject);
                    newBubble.transform.SetParent(transform, false);

                    if (_bubble != null) {
                        Destroy(_bubble.gameObject);
                    }

					_bubble = newBubble.GetComponent<CharacterBubble>();
				} return _bubble;
			}
		}

		private void Awake() {
			// Awake runs before OnEnable, so this flag is already set when OnEnable decides
			// whether to start the first block.
			if (sequence != null && sequence.Count > 0) {
                guidedBySequence = true;
            } else {
                guidedBySequence = false;
            }

            speedHash = Animator.StringToHash("speed");
		}

		private void Start() {
            // This first access also creates the bubble, which stays hidden until Populate shows
            // it.
            RemoveBubble();

            if (playerAvatar) {
                AvatarController.MyAvatar myAvatar = AvatarController.Instance.GetAvatar(GameController.Instance.playerData.avatar);
                if(myAvatar != null) {
                    SwapGraphic(myAvatar.prefab);
                }
            }
        }

        private void OnEnable() {
            if (guidedBySequence) {
                DoNextAction();
            }
        }

        private void Update() {
            // The null check covers a character whose children have no Animator.
            if (animator != null) {
                animator.SetFloat(speedHash, agent.velocity.magnitude);
            }
        }

        public void Populate(int lvl, string displayName, Sprite image, bool male, Character graphicSawp = null) {
            // During the tutorial no bubble is shown and no graphic is swapped.
            if (GameController.Instance.playerData.tutorial) {
                return;
            }

            // Names longer than 12 characters are cut, e.g. the 16-character "ABCDEFGHIJKLMNOP"
            // becomes "ABCDEFGHIJKL".
            bubble.Populate(lvl, displayName.Length > 12 ? displayName.Substring(0, 12) : displayName, image, male);

            if(graphicSawp != null) {
                SwapGraphic(graphicSawp);
            }
        }

        public void SwapGraphic(Character swap) {
            // Expects swap to have a child named "Graphic" with an Animator on its root, and this
            // character to already have an Animator.
            GameObject newGraphic = Instantiate(swap.transform.Find("Graphic").gameObject);
            newGraphic.transform.SetParent(transform, false);

            Animator newAnimator = newGraphic.GetComponent<Animator>();

            // Copies each parameter by type. A trigger is copied only while GetBool still reports
            // it as set.
            foreach (AnimatorControllerParameter parameter in animator.parameters) {
                switch (parameter.type) {
                    case AnimatorControllerParameterType.Bool:
                        newAnimator.SetBool(parameter.nameHash, animator.GetBool(parameter.name));
                        break;
                    case AnimatorControllerParameterType.Float:
                        newAnimator.SetFloat(parameter.nameHash, animator.GetFloat(parameter.name));
                        break;
                    case AnimatorControllerParameterType.Int:
                        newAnimator.SetInteger(parameter.nameHash, animator.GetInteger(parameter.name));
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        if (animator.GetBool(parameter.name)) {
                            newAnimator.SetTrigger(parameter.name);
                        }
                        break;
                }
            }

            // A zero-length CrossFade on layer 0 that starts at the old normalized time, so the
            // new model continues the same state at the same point instead of restarting it.
            newAnimator.CrossFade(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);

            // Destroys the whole GameObject that holds the old Animator, which is the old graphic.
            Destroy(animator.gameObject);
            _animator = newAnimator;
        }

        public void RemoveBubble() {
            bubble.gameObject.SetActive(false);
        }

        public void SetSpeed(float speedMult) {
            // The factor compounds: two calls with 2 give four times the original speed.
            agent.speed *= speedMult;
        }

		/// <summary>
		/// The sequence must be non-empty. With 3 blocks, the indices run 0, 1, 2, 0 and so on.
		/// </summary>
		public void DoNextAction() {
            if (currentSequenceIndex == sequence.Count) {
                currentSequenceIndex = 0;
            }

            SequenceBlock blockAction = sequence[currentSequenceIndex];
            // The index advances before the block runs, so the callbacks that call DoNextAction
            // move on to the next block.
            currentSequenceIndex++;

            switch (blockAction.action) {
                case ActionType.Stand:
                    if(blockAction.animation != Animation.None) {
                        animator.SetBool(blockAction.animation.ToString(), true);
                    }

                    StartCoroutine(VCo.WaitFor(blockAction.time > 0 ? blockAction.time : 2e9f, () => {
                        if (blockAction.animation != Animation.None) {
                            animator.SetBool(blockAction.animation.ToString(), false);
                        }
                        DoNextAction();
                    }), this);
                    break;
                case ActionType.Walk:
                    // pIndex is captured by the closure and shared by every recursive step of this
                    // block.
                    int pIndex = 0;

                    System.Action recursive = null;
                    // Each step sends the agent to the next point and calls itself again once the
                    // GoToDestination coroutine finishes. After the last point it moves on to the
                    // next block. An empty points list goes straight to the next block.
                    recursive = () => {
                        if (pIndex < blockAction.points.Count) {
                            Vector3 p = blockAction.points[pIndex];
                            pIndex++;

                            StartCoroutine(agent.GoToDestination(p, () => {

                            }), this).Then(() => {
                                recursive();
                            });
                        } else {
                            DoNextAction();
                        }
                    };

                    recursive();

                break;
                case ActionType.Sit:
                    animator.SetBool("Sit", true);
                    float time;
                    // One second of the block is kept for standing up. Example: time 5 sits for 4
                    // s, clears Sit, then waits 1 s, for 5 s in total. Time 1.5 gives 0.5, which
                    // is raised to 1, for 2 s in total.
                    if (blockAction.time > 0) {
                        time = blockAction.time - 1;

                        if (time < 1) {
                            time = 1;
                        }
                    } else {
                        time = 2e9f;
                    }

                    StartCoroutine(VCo.WaitFor(time, () => {
                        animator.SetBool("Sit", false);

                        StartCoroutine(VCo.WaitFor(1, () => {
                            DoNextAction();
                        }), this);
                    }), this);
                    break;

            }
		}
	}
}
