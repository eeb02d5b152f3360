/*
 * Shows one yonies pack and passes clicks to the store controller with this view, whose meta holds
 * the object given to Populate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    public class YoniesPackView : MonoBehaviour
    {
        public Text yonies;
        public Text cost;
        public object meta;
        public YoniesStoreController controller;

        public void Populate( int yons, float price, object obj )
        {
            // Amounts of 10000 or more go through VMath.ShortenFloat. For example, 9999 shows as
            // "9999".
            if ( yons < 10000 )
            {
                yonies.text = yons.ToString();
            }
            else
            {
                yonies.text = VMath.ShortenFloat( yons );
            }
            cost.text = "$"+price.ToString();
            meta = obj;
        }

        public void Clicked()
        {
            controller.BuyYoniesClicked( this );
        }
    }
}
