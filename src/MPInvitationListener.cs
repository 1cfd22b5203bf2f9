/// <summary>
/// Callback contract signalled on an incoming invitation; it passes no invitation details.
/// </summary>
public interface MPInvitationListener {
    void IncomingInvitation();
}
