/// <summary>
/// Callbacks for the map-selection phase: participant picks, timeout checks, room departures, and
/// moving on.
/// </summary>
public interface MPMapSelectListener {
    void MapSelection(string participantId);

    void DoNextMap();

    void OpenMatchGame();

    void LeftRoomConfirmed();

    void PlayerLeftRoom(string participantId);

    void MapSelectCheckForTimeOuts(string participantId);
}
