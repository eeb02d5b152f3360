namespace Com.SelteTro.Loaded8s.GameTable
{
    /// <summary>
    /// Handles the table server's commands for ClientServerProtocol. A false return makes the
    /// protocol answer ClientError instead of the acknowledgement.
    /// </summary>
    public interface IProtocolMessageHandler
    {
        bool BeginGame(Player iAm, string deck, float turnTime, GamePlayerData otherPlayer);
        bool StarTurn(Player who);
        bool DealerCard(StartTurnData turnData);
        bool PlayerMove(int pile, bool revealed);
        bool OpponentMove(int pile, string card);
        bool EndTurn();
        bool TechnicalLoss(EndGameData data);
        bool InvalidMove();
        bool RematchPending();
        bool GameOver();
        bool EndGame(EndGameData data);
        bool UpdatePlayers(OpponentData opponent);
        bool PlayerExited();
    }
}
