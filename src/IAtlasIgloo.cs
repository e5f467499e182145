namespace BelmeZa
{
    using BelmeZa.CommonInterface.RData;

    /// <summary>
    /// An atlas asset with one atlas data entry per screen resolution.
    /// </summary>
    public interface IAtlasIgloo
    {
        /// <summary>
        /// The atlas data reference for a resolution enum index; null when the atlas has none for it.
        /// </summary>
        RData GetEntry(int aEnumIndex);

        string name { get; }
    }
}
