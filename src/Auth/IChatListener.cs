namespace Auth
{
    /// <summary>
    /// What the chat overlay (ChatScreen) calls back: the typed text with the chosen channel, or
    /// the overlay closed without sending.
    /// </summary>
    public interface IChatListener
    {
        void SendChat(string text, string channel);

        void CancelChat();
    }
}
