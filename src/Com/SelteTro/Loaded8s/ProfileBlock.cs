/*
 * Fills and shows a profile card from either the local PlayerData or another table player's data.
 * Both short overloads resolve a team sprite and an avatar, then call the full Populate. That
 * method writes the texts, picks the background by avatar gender and shows or hides the team icon.
 * Show and Hide only drive the hider element.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    public class ProfileBlock : MonoBehaviour
    {

        public Image profilePicture;
        public Image backgroundPicture;
        public Image teamPicture;
        public ExperienceSlider experience;
        public Text level;
        public Text yonies;
        public Sprite maleBackground;
        public Sprite femaleBackground;
        public Text displayName;
        public Text juicePoints;
        public DisappearingUIElement hider;

        public void Show()
        {
            hider.Appear();
        }
        public void Hide()
        {
            hider.Disappear();
        }
        /// <summary>
        /// Max experience comes from Toolbox.game.GetMaxExp for the player's level, so Toolbox.game
        /// must be set.
        /// </summary>
        public void Populate( PlayerData data )
        {
            Sprite team = null;
            // A teamId of 0 leaves team null, so the team icon is hidden.
            if ( data.teamId != 0 )
                team = TeamGlobalController.Instance.GetTeamSprite( data.teamId );

            AvatarController.MyAvatar myAv = AvatarController.Instance.GetAvatar( data.avatar );
            // An avatar id AvatarController does not know falls back to a random avatar instead of
            // leaving myAv null.
            if ( myAv == null )
                myAv = AvatarController.Instance.GetRandomAvatar();

            Populate( data.displayName,
                     data.experience,
                     Toolbox.game.GetMaxExp( data.level ),
                     data.level,
                     data.myYonies,
                     data.juicePoints,
                     myAv.sprite,
                     myAv.male,
                     team );

        }

        /// <summary>
        /// Passes -1 as both experience and juice, so the card leaves the experience bar as it was
        /// and hides the juice text. The yonies shown are this player's own amount.
        /// </summary>
        public void Populate( GameTable.GamePlayerData data )
        {
            Sprite team = null;
            if(data.team != 0)
                team = TeamGlobalController.Instance.GetTeamSprite( data.team );
            
            AvatarController.MyAvatar myAv = AvatarController.Instance.GetAvatar( data.avatar );
            if (myAv == null)
                myAv = AvatarController.Instance.GetRandomAvatar();

            Populate( data.name,
                     -1,
                     Toolbox.game.GetMaxExp( data.level ),
                     data.level,
                     data.yonis,
                     -1,
                     myAv.sprite,
                     myAv.male,
                     team );
        }
        /// <summary>
        /// A jp of -1 marks the card as showing another player. The experience bar is then not
        /// updated and the juice text is disabled until a card of the local player.
        /// </summary>
        public void Populate( string disName, int exp, int maxExp, int lvl, int yon, int jp, Sprite image, bool male = true, Sprite team = null )
        {
            level.text = lvl.ToString();
            yonies.text = yon.ToString();

            if ( jp != -1 )
            {
                experience.UpdateExperience( exp, maxExp );
                juicePoints.text = jp.ToString();
                juicePoints.enabled = true;
            }
            else
            {
                juicePoints.enabled = false;
            }

            profilePicture.sprite = ( image == null ) ? image : image;
            displayName.text = disName;

            // male comes from the avatar and picks one of the two background sprites.
            if ( male )
            {
                backgroundPicture.sprite = maleBackground;
            }
            else
            {
                backgroundPicture.sprite = femaleBackground;
            }

            // A null team hides the whole team icon object, as for a player with team 0.
            if ( team != null )
            {
                teamPicture.sprite = team;
                teamPicture.gameObject.SetActive( true );
            }
            else
            {
                teamPicture.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Changes only the yonies text and leaves the rest of the card as it is.
        /// </summary>
        public void SetYonis( int yonis )
        {
            yonies.text = yonis.ToString();
        }
    }
}
