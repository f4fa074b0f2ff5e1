public class LifeProduction
{
    public bool isProducing { get; }
    public bool isProductionFinalized { get; }
}
