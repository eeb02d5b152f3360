/*
 * Holds one message from the server: the constructor keeps the raw text in origMsg and then calls
 * Parse, which fills this object's public fields through Serializer.Deserialize, passing the
 * runtime type and this instance.
 */
using Serialization;
using Com.SelteTro.Loaded8s.Tools;
using Com.SelteTro.Loaded8s.GameTable;


namespace Com.SelteTro.Loaded8s
{
    public class SocketMessage
    {
        public Command command;
        public string time;
        public Player currentPlayer;

        public object val0;
        public object val1;
        public object val2;
        public object val3;
        public object val4;
        public object val5;
        public object val6;
        public object val7;
        public object val8;
        public object val9;
        public object val10;
        public object val11;
        public object val12;

        public string origMsg;

        public SocketMessage(string data)
        {
            origMsg = data;
            // Parse is virtual and runs inside the base constructor, so an override runs before
            // the body of a subclass constructor.
            Parse(data);
        }

        public virtual void Parse(string data)
        {
            Serializer.Deserialize(GetType(), data, this);
        }
    }
}
