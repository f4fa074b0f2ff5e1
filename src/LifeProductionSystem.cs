/// <summary>
/// Starts producing a life and, once it is finished, adds it to the inventory.
/// </summary>
public class LifeProductionSystem
{
    public const int LIVES_PER_PRODUCTION = 1;

    readonly LifeProduction lifeProduction;
    readonly Inventory inventory;

    public LifeProductionSystem(LifeProduction lifeProduction, Inventory inventory)
    {
        this.lifeProduction = lifeProduction;
        this.inventory = inventory;
    }

    public void BeginLifeProduction()
    {
        if (!lifeProduction.isProducing)
        {
            lifeProduction.Begin();
        }
    }

    public void FinalizeLifeProduction()
    {
        if (!lifeProduction.isProductionFinalized)
        {
            return;
        }

        lifeProduction.End();
        inventory.life += LIVES_PER_PRODUCTION;
    }
}
