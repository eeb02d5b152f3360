/*
 * Writes a player's level, yonies, juice points, picture, background and team icon into the
 * profile UI, and slides the panel away on Close. It works like the profile card's full Populate
 * but shows defaultPic when no picture is given.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class ProfileController : MonoBehaviour {

	public SlidingUIElement mover;
	public GameObject profileBlock;
	public Image profilePicture;
    public Image backgroundPicture;
    public Image teamPicture;
	public ExperienceSlider experience;
	public Text level;
	public Text yonies;
    public Sprite defaultPic;
    public Sprite maleBackground;
    public Sprite femaleBackground;
    public Text displayName;
    public Text juicePoints;

    public void Open()
    {
    }

	/// <summary>
	/// Does nothing without a mover. Otherwise profileBlock is made active before mover slides out.
	/// </summary>
	public void Close()
	{
        if(mover != null)
        {
            profileBlock.SetActive(true);
            mover.SlideOut();
        }
    }

	public void UpdateProfile(string disName, int exp, int maxExp, int lvl, int yon, int jp, Sprite image, bool male = true, Sprite team = null)
	{
        level.text = lvl.ToString();
        yonies.text = yon.ToString();
        // A jp of -1 means another player: the experience bar is left unchanged and the juice text
        // is disabled until the own profile.
        if(jp != -1)
        {
            experience.UpdateExperience( exp, maxExp );
            juicePoints.text = jp.ToString();
            juicePoints.enabled = true;
        }
        else
        {
            juicePoints.enabled = false;
        }

		// A null image shows defaultPic, for example for a player with no avatar sprite.
		profilePicture.sprite = (image == null) ? defaultPic : image;
        displayName.text = disName;

        // male picks one of the two background sprites.
        if(male)
        {
            backgroundPicture.sprite = maleBackground;
        }
        else
        {
            backgroundPicture.sprite = femaleBackground;
        }

        // A null team hides the whole team icon object.
        if(team != null)
        {
            teamPicture.sprite = team;
            teamPicture.gameObject.SetActive(true);
        }
        else
        {
            teamPicture.gameObject.SetActive(false);
        }
	}
}
