namespace network
{
    /// <summary>
    /// Contract for an object that can send a Message, with nothing else required.
    /// </summary>
    public interface ISession
    {
        void sendMessage(Message message);
    }
}
