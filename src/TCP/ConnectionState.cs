/*
 * The two states a connection can report: Closed or Connected.
 */
namespace iSMP3Configurator.TCP
{
    public enum ConnectionState
    {
        Closed,
        Connected
    }
}
