namespace BelmeZa
{
    /// <summary>
    /// Whether an atlas data asset has been generated.
    /// </summary>
    public enum AtlasGenerationState
    {
        NotGenerated,
        Generated
    }
}
