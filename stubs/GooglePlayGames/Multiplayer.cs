// Stand-in for Google Play Games real-time multiplayer: the participant, invitation and room
// listener types (namespace GooglePlayGames.BasicApi.Multiplayer). No Google service is used; the
// room server in stubs/RoomServer plays the service's part.
using System;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// A member of a room. The id is given by the room server and sorts the same way on every client.
    /// </summary>
    public class Participant : IComparable<Participant>
    {
        private readonly string participantId;

        public Participant(string participantId)
        {
            this.participantId = participantId;
        }

        public string ParticipantId { get { return participantId; } }

        public int CompareTo(Participant other)
        {
            return other == null ? 1 : string.CompareOrdinal(participantId, other.participantId);
        }

        public override string ToString()
        {
            return "[Participant: " + participantId + "]";
        }
    }

    /// <summary>
    /// An invitation to another player's room; accepting from the inbox joins the newest one.
    /// </summary>
    public class Invitation
    {
        public string InvitationId { get; private set; }
        public string InviterId { get; private set; }

        public Invitation(string invitationId, string inviterId)
        {
            InvitationId = invitationId;
            InviterId = inviterId;
        }
    }

    /// <summary>
    /// Room events. Every call arrives on the engine's main thread.
    /// </summary>
    public interface RealTimeMultiplayerListener
    {
        /// <summary>True when the room is connected (all members known); false when no room could be made.</summary>
        void OnRoomConnected(bool success);

        /// <summary>Our own leave is done, or the connection to the service was lost.</summary>
        void OnLeftRoom();

        void OnParticipantLeft(Participant participant);

        void OnPeersDisconnected(string[] participantIds);

        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }
}
