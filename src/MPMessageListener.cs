/// <summary>
/// Callback contract that receives a string message along with its sender's participant id.
/// </summary>
public interface MPMessageListener {
    void MessageReceived(string participantId, string message);
}
