namespace Auth
{
    /// <summary>
    /// Account sign-in and sign-out operations for a client.
    /// </summary>
    public interface IAccountClient
    {
        void Login(string username, string password);

        void Logout();
    }
}
