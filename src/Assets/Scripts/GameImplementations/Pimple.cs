/// <summary>
/// Every pimple kind. Kinds with a kernel sit at 1, 2, 5, 6 and 8 (HintService.KERNEL_MASK);
/// the megas come last, from Whitehead_Mega (= Mega_Radial) on (APimpleBase.IsMega, MPPGameManager).
/// </summary>
public enum Pimple
{
    None = 0,
    Blackhead = 1,
    Blackhead_Cluster = 2,
    Whitehead = 3,
    Scab_Regular = 4,
    Whitehead_NuttyCenter = 5,
    Whitehead_ConjoinedTwins = 6,
    Scab_Toasted = 7,
    TarToothpaste = 8,
    Scab_Irregular = 9,
    Whitehead_EasyCheese = 10,
    Whitehead_Mega = 11,
    Mega_Radial = Whitehead_Mega,
    Mega_TarToothpaste = 12,
    Mega_UltimateCrater = 13,
    Mega_Iceberg = 14,
    Mega_BlackheadCluster = 15,
}
