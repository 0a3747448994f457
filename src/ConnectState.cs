/*
 * Lists connection states, each with an explicit integer value from 0 to 4.
 */
namespace lorlatra
{
    public enum ConnectState
    {
        loadding = 0,
        disconnect = 1,
        disconnecting = 2,
        connecting = 3,
        connected = 4,
    }
}
