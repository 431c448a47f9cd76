/// <summary>
/// How many pimples and megas a level spawns, for levels 1-5 and for the repeats after them.
/// </summary>
[System.Serializable]
public class PimpleBatch
{
    public short SpawnAmount;
    public short SpawnAmountSubsequent;
    public short MegaSpawnAmount;
    public short MegaSpawnAmountSubsequent;
    public short PopsUntilMega;
    public short PopsUntilMegaSubsequent;
    public PimpleData[] PimpleData;
}
