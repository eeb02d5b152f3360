/*
 * Subclasses LocalNetworkController without adding or overriding any members.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.SelteTro.Loaded8s
{
    public class CardNetworkController : LocalNetworkController
    {
    }
}
