namespace network
{
    /// <summary>
    /// Callback contract for incoming messages and for connection success, failure and
    /// disconnection.
    /// </summary>
    public interface IMessageHandler
    {
        void onMessage(Message message);

        void onConnectionFail();

        void onDisconnected();

        void onConnectOK();
    }
}
