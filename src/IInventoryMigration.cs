/// <summary>
/// Rewrites a saved inventory's JSON from one version of its layout to the next.
/// </summary>
public interface IInventoryMigration
{
    int version { get; }

    string Migrate(string jsonInventory);
}
