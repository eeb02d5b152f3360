/*
 * A world-space label that shows a character's level and name, takes a new avatar sprite when one
 * is given, and picks one of two backgrounds and a text color from the male flag. Populate fills
 * it and makes it visible, and Update turns it every frame so it keeps facing the main camera.
 */
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;

public class CharacterBubble : MonoBehaviour {
    public Text level;
    public Text displayName;
    public Image avatar;
    public Color yellow, blue;

    public Image background1;
    public Image background2;

    public void Populate(int lvl, string shownName, Sprite avatarSprite, bool male) {
        // Example: lvl 7 shows as "Lv. 7".
        level.text = "Lv. " + lvl;
        displayName.text = shownName;

        // A null sprite keeps whatever sprite the avatar image already has.
        if(avatarSprite != null) {
            avatar.sprite = avatarSprite;
        }

        if (male) {
            background1.gameObject.SetActive(true);
            background2.gameObject.SetActive(false);
            level.color = yellow;
            displayName.color = yellow;
        } else {
            background1.gameObject.SetActive(false);
            background2.gameObject.SetActive(true);
            level.color = blue;
            displayName.color = blue;
        }

        gameObject.SetActive(true);
    }

    private void Update() {
        // The forward axis points from the camera to the bubble, which matches the camera's own
        // viewing direction toward it.
        Vector3 lookPos = transform.position - Camera.main.transform.position;
        Quaternion lookRot = Quaternion.LookRotation(lookPos, Vector3.up);
        transform.rotation = lookRot;
    }
}
