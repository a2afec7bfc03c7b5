/*
 * Network states, from None through hosting, finding, joining, session and lobby.
 */
namespace BelreRo.Networking
{
    public enum Network_Status
    {
        None, Start_Hosting, Hosting, Finding, Joining, InSession, InLobby,
    }
}
