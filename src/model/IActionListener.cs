namespace model
{
    /// <summary>
    /// Callback contract that receives an integer action identifier and an arbitrary data object.
    /// </summary>
    public interface IActionListener
    {
        void perform(int actionId, object data);
    }
}
