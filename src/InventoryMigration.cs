/*
 * Upgrades inventory JSON by running versioned IInventoryMigration steps found through reflection.
 * Migrate reads the stored "version" number, picks the migrations from that version upward, and
 * feeds each one's output JSON into the next in ascending version order.
 */
using Newtonsoft.Json.Linq;
using System.Linq;

public class InventoryMigration
{
    public const int lastVersion = 1;
    public const string VERSION_KEY = "version";

    public static bool CheckIfRequireMigration(string jsonInventory)
    {
        return false;
    }

    public static IInventoryMigration[] LoadAllMigrations()
    {
        // Every concrete class implementing the interface in its assembly is created through its
        // parameterless constructor and then sorted by version.
        return typeof(IInventoryMigration).Assembly.GetTypes()
            .Where(type => type.IsClass && typeof(IInventoryMigration).IsAssignableFrom(type) && type.IsAbstract == false)
            .Select(type => (IInventoryMigration)System.Activator.CreateInstance(type))
            .OrderBy(migration => migration.version)
            .ToArray();
    }

    public static IInventoryMigration[] LoadMigratorsToVersion(int version)
    {
        // Migrations below the stored version are skipped, and one equal to it is kept: stored
        // version 1 runs migrations 1, 2 and upward.
        return LoadAllMigrations().SkipWhile(migration => migration.version < version).ToArray();
    }

    public static string Migrate(string jsonInventory)
    {
        var jobject = JObject.Parse(jsonInventory);
        // Property returns null when the JSON has no "version" field, which makes this line throw.
        var version = jobject.Property(VERSION_KEY).Value.Value<int>();

        var jsonInventoryToMigrate = jsonInventory;
        foreach(var migration in LoadMigratorsToVersion(version))
        {
            jsonInventoryToMigrate = migration.Migrate(jsonInventoryToMigrate);
        }

        return jsonInventoryToMigrate;
    }
}
