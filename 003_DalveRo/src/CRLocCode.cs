namespace DalveRo
{
    /// <summary>
    /// Instance ids the core gives locators that name no adapter's resource; a pseudo resource
    /// carries a local file path as its id.
    /// </summary>
    public enum CRLocCode
    {
        CRpseudoResource = -1
    }
}
