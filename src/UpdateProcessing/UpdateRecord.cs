namespace Intel.Overclocking.SDK.UpdateProcessing
{
    /// <summary>
    /// Base of the update records read from the manifest
    /// </summary>
    public abstract class UpdateRecord
    {
    }
}
