/*
 * Picks the table background sprite at Start from the player's current location. Only
 * BannanaKabanna, Winwin and The8 are looked up in the tables array. Any other location, or a
 * listed one with no entry, gets defualtSprite.
 */
namespace Com.SelteTro.Loaded8s
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Inspector-editable pair linking a location to its table sprite.
    /// </summary>
    [Serializable]
    public class TableSprite
    {
        public Sprite tableSprite;
        public Location gameImage;
    }

    public class TableChanger : MonoBehaviour
    {
        public TableSprite[] tables;
        public Image table;
        public Sprite defualtSprite;

        private void Start()
        {
            switch (GameController.Instance.playerData.currentLocation)
            {
                case Location.BannanaKabanna:
                    table.sprite = this.FindSprite(Location.BannanaKabanna);
                    break;

                case Location.Winwin:
                    table.sprite = this.FindSprite(Location.Winwin);
                    break;

                case Location.The8:
                    table.sprite = this.FindSprite(Location.The8);
                    break;

                default:
                    table.sprite = this.defualtSprite;
                    break;
            }
        }

        /// <summary>
        /// Returns the sprite of the first entry whose location matches.
        /// </summary>
        private Sprite FindSprite(Location locationImage)
        {
            foreach (TableSprite tableSprite in this.tables)
            {
                if (tableSprite.gameImage == locationImage)
                {
                    return tableSprite.tableSprite;
                }
            }
            return this.defualtSprite;
        }
    }
}
