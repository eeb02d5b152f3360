/*
 * Holds a purchase receipt's store, transaction ID and payload as strings, each empty by default,
 * and formats them into one line with the payload after a line break.
 */
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    internal class Receipt
    {
        public string Store = string.Empty;
        public string TransactionID = string.Empty;
        public string Payload = string.Empty;

        public override string ToString()
        {
            return "Receipt:(Store: " + Store + ", TransactionID: " + TransactionID + ",\n Payload: " + Payload + ")";
        }
    }
}
