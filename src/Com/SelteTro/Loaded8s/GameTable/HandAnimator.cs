using System.Collections.Generic;
using UnityEngine;
using Com.SelteTro.Loaded8s.GameTable;

namespace Com.SelteTro.Loaded8s.GameTable
{
    public class HandAnimator : MonoBehaviour
    {
        public HandEvaluator evaluator;
        public Animator animator;

        public AudioSource handNameSource;
        public AudioClip[] handNameSounds;

        private List<PokerHandType> requests;

        // Use this for initialization
        void Start()
        {
            requests = new List<PokerHandType>();
            evaluator.onPileHandChanged += delegate (PokerHandType type, int pile, List<Card> involvedCards)
            {
                requests.Add(type);
            };
        }

        // Update is called once per frame
        void Update()
        {
            AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
            //if we have animations to play requested and we're not playing one...
            if (requests.Count > 0 && currentState.IsName("Idle"))
            {
                PokerHandType nextHandAnim = requests[0];
                requests.RemoveAt(0);
                AnimatePokerHand(nextHandAnim);
            }
        }

        void AnimatePokerHand(PokerHandType type)
        {
            //This corresponds to the type of hand indictaed by the sprite.
            animator.SetInteger("TextEffectNumber", (int)type);
            animator.SetTrigger("Play");
            // Sounds are indexed from the first hand above the zero value; out-of-range types
            // animate without sound.
            int clipIndex = (int)type - 1;

            if (clipIndex >= 0 && clipIndex < handNameSounds.Length)
            {
                handNameSource.clip = handNameSounds[clipIndex];
                handNameSource.Play();
            }
        }
    }
}
