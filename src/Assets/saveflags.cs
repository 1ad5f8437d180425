/// <summary>
/// newflag.xml に保存するNEWフラグ
/// </summary>
public struct saveflags
{
    /// <summary>
    /// The first three arrays hold long unique ids.
    /// </summary>
    public long[] NewTroopsUidx;
    public long[] NewGuardiansUidx;
    public long[] NewCrystalUidx;
    /// <summary>
    /// The remaining arrays hold int numbers.
    /// </summary>
    public int[] NewWeaponNo;
    public int[] NewWeaponMaterialNo;
    public int[] NewEvolutionMaterialNo;
    public int[] NewRecipeNo;
}
