// Stand-in for Google Play Games real-time multiplayer: the platform entry point (namespace
// GooglePlayGames). Sign-in always succeeds; the real-time client talks to the room server
// (stubs/RoomServer) at ServerHost:ServerPort.
using System;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public const int DefaultPort = 47700;

        /// <summary>Address of the room server; set before the first operation.</summary>
        public static string ServerHost = "localhost";
        public static int ServerPort = DefaultPort;

        private static PlayGamesPlatform instance;

        private readonly RealTimeClient realTime = new RealTimeClient();
        private bool authenticated;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public RealTimeClient RealTime { get { return realTime; } }

        /// <summary>
        /// Always succeeds. Also opens the connection to the room server in the background (so that
        /// invitations can arrive); the callback comes on the main thread at the next frame.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            realTime.StartBackgroundConnect();
            if (callback != null)
            {
                UnityEngine.Driver.Post(() => callback(true));
            }
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        /// <summary>The handler gets every invitation on the main thread.</summary>
        public void RegisterInvitationDelegate(Action<Invitation> handler)
        {
            realTime.InvitationHandler = handler;
        }
    }
}
