/*
 * Fills a profile panel's text labels from the current player's profile and player data, and shows
 * that player's avatar model on layer 5. Open first runs the base opening, then fills the panel
 * through Populate, then slides it in and makes it appear, so the labels already hold their values
 * when it shows.
 */
using UnityEngine;
using Serialization;

namespace Com.SelteTro.Loaded8s.PlayerProfileBlock
{
    public class ProfileInfo : DataController
    {
        public UnityEngine.UI.Text yonis;

        public UnityEngine.UI.Text displayName;

        public UnityEngine.UI.Text level;

        public UnityEngine.UI.Text juicePoints;

        public UnityEngine.UI.Text experience;

        public UnityEngine.UI.Text teamName;

        public UnityEngine.UI.Text teamPoints;

        public UnityEngine.UI.Text tournamentPoints;

        public UnityEngine.UI.Text bestHand;

        public Com.SelteTro.Loaded8s.Characters.Character avatarModel;

        public UnityEngine.UI.Text yonisDelta;

        public UnityEngine.UI.Text juicePointsDelta;

        public UnityEngine.UI.Text experienceDelta;

        public UnityEngine.UI.Text teamPointsDelta;

        public UnityEngine.UI.Text tournamentPointsDelta;
        #pragma warning disable 0414 
        private int delta;

        /// <summary>
        /// Each label gets a fixed prefix plus a value: name, level, avatar and team name come from
        /// pData (the team looked up by its teamId), and the point counts come from profile.
        /// </summary>
        public override void Populate(PlayerProfileController.player profile, PlayerData pData)
        {
            displayName.text = "Display Name: " + pData.displayName;
            level.text = "Level: " + pData.level;
            avatarModel.SwapGraphic(AvatarController.Instance.GetAvatar(pData.avatar).prefab);
            // Applied after SwapGraphic, so it covers the objects under the avatar as they stand
            // after the swap.
            SetLayerRecursively(avatarModel.gameObject, 5);
            teamName.text = "Team Name: " + TeamGlobalController.Instance.GetTeamData(pData.teamId).name;
            yonis.text = "Yonis: " + profile.yonis;
            juicePoints.text = "Juice Points: " + profile.juicePoints;
            experience.text = "Experience: " + profile.experience;
            teamPoints.text = "Team Points: " + profile.userTeamPoints;
        }

        public override void Open()
        {
            base.Open();
            Populate(PlayerProfileController.Instance.playerProfile, Toolbox.game.playerData);
            PlayerProfileController.Instance.profileInfo.SlideIn(null);
            this.profileInfo.Appear();

        }

        /// <summary>
        /// Depth first: sets the object's own layer, then recurses into each child, skipping null
        /// children; a null object stops that branch.
        /// </summary>
        private void SetLayerRecursively(GameObject obj, int newLayer)
        {
            if (null == obj)
            {
                return;
            }

            obj.layer = newLayer;

            foreach (Transform child in obj.transform)
            {
                if (null == child)
                {
                    continue;
                }
                SetLayerRecursively(child.gameObject, newLayer);
            }
        }
    }
}
