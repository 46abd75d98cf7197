/// <summary>
/// Single test hook with no arguments.
/// </summary>
public interface ITestButton
{
    void TestScript();
}
