/// <summary>
/// Callback contract that receives an opponent's exchange data as one raw string.
/// </summary>
public interface MPExchangeDataListener {
    void ExchangeDataOpponents(string opponentExchangeData);
}
