/// <summary>
/// The collectables found so far, each by its key.
/// </summary>
public interface ICollectableProgress
{
    void StoreKey(string key);
}
