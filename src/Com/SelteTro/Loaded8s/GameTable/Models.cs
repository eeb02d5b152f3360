/*
 * Defines the message model for the game-table protocol. NetworkMessage parses received JSON text
 * into a Command, an optional DataUpdate and a data object whose type is chosen from the command.
 * Jsonify turns an outgoing message back into text that holds only its command and data.
 */
using Com.SelteTro.Loaded8s.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
namespace Com.SelteTro.Loaded8s.GameTable
{
    public class DataUpdate
    {
        public int yonis, jp, xp, teamXp;

        public DataUpdate() { }
    }

    public class NetworkMessage
    {
        public Command command;
        public object data;
        public DataUpdate dataUpdate;
        public string origMsg;

        public NetworkMessage(Command c, object d = null)
        {
            command = c;
            data = d;
        }

        public NetworkMessage(string msg)
        {
            origMsg = msg;
            //Parse message apart
            IDictionary dec = Serialization.MiniJSON.Json.Deserialize(msg) as IDictionary;
            // The command is matched by enum name; an unknown name makes Enum.Parse throw, and the
            // receive thread catches that and treats it as a drop.
            command = (Command)Enum.Parse(typeof(Command), dec["command"].ToString());
            //Decode data augment
            object sData = dec["data"];

            dataUpdate = null;
            if(dec.Contains("dataUpdate"))
            {
                //For adjusting the an users settings
                dataUpdate = (DataUpdate)Serialization.Serializer.Deserialize(typeof(DataUpdate), dec["dataUpdate"]);
            }

            // Commands without a case, such as EndTurn or Ping, keep data null even when the JSON
            // holds a data value, which is why those messages can be echoed back unchanged.
            switch (command)
            {
                case Command.BeginGame:
                    data = new NewGameData();
                    break;
                case Command.StartTurn:
                    data = new WhichPlayerData();
                    break;
                case Command.DealerCard:
                    data = new StartTurnData();
                    break;
                case Command.PlayOpponentMove:
                case Command.PlayPlayerMove:
                    data = new MoveData();
                    break;
                case Command.EndGame:
                    data = new EndGameData();
                    break;
                case Command.TechnicalLoss:
                    data = new ProfileChangesData();
                    break;
                case Command.UpdatePlayers:
                    data = new OpponentData();
                    break;
            }

            if (data != null)
            {
                // Deserialize fills the instance already created above from the raw data value.
                Serialization.Serializer.Deserialize(data.GetType(), sData, data);
            }
        }

        /// <summary>
        /// origMsg and dataUpdate are not written, so an echoed message carries only its command
        /// and data.
        /// </summary>
        public string Jsonify()
        {
            if (data == null)
            {
                return "{ \"command\":" + Serialization.Serializer.Serialize(command) + ", \"data\": null }";
            }
            else
            {
                return "{ \"command\":" + Serialization.Serializer.Serialize(command) + ", \"data\":" + Serialization.Serializer.Serialize(data) + " }";
            }
        }
    }
}
