/// <summary>
/// Panel bound to an object of type T: initialize, load, update, hide, and check the object still
/// exists.
/// </summary>
public interface IObjectPanel<T>
{
    bool ObjectExistsInWorld();

    void Initialize();

    void LoadPanel(T obj);

    void UpdatePanel();

    void HidePanel();
}
