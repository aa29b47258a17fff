/// <summary>
/// Declares a single parameterless Run method that implementers fill with their work.
/// </summary>
public interface IThreadRunnable
{
    void Run();
}
