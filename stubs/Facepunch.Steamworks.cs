// Stand-in for the Facepunch.Steamworks library, declarations only: src/Player.cs names it and nothing runs it.
namespace Facepunch.Steamworks
{
    public class Client
    {
        public static Client Instance;
        public Lobby Lobby;
    }

    public class Lobby
    {
        public ulong CurrentLobby;
    }
}
