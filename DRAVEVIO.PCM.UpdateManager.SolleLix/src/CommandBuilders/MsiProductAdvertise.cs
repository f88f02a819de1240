namespace DRAVEVIO.PCM.UpdateManager.SolleLix.CommandBuilders
{
    /// <summary>
    /// Specify options for advertising a product.
    /// </summary>
    public enum MsiProductAdvertise
    {
        /// <summary>
        /// None is zero, so an unset value means no advertise option.
        /// </summary>
        None,
        Transform,
        LanguageID
    }
}
