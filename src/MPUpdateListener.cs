/// <summary>
/// Callbacks during play: participants' position-rotation strings, finish times as strings, room
/// departures, and time sync.
/// </summary>
public interface MPUpdateListener {
    void UpdateReceived(string participantId, string carPosRot);

    void PlayerFinished(string senderId, string finalTime);

    void LeftRoomConfirmed();

    void PlayerLeftRoom(string participantId);

    void TimeSync();
}
