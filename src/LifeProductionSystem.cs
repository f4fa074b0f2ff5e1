using System;

public class LifeProductionSystem
{
    public void BeginLifeProduction()
    {
        throw new NotImplementedException();
    }

    public void FinalizeLifeProduction()
    {
        throw new NotImplementedException();
    }
}
