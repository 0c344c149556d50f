namespace DalveRo
{
    /// <summary>
    /// Lock state of a document. The data provider reports it as an int: -1 locked by the current
    /// user, 1 locked by another user, 0 not locked. The UI names of the same states are aliases.
    /// </summary>
    public enum LockStatus
    {
        NoLock = 0,
        Locked = 1,
        LockedByMe = -1,
        InitialSavedValue = -2,

        NO_LOCK = NoLock,
        HE_LOCK = Locked,
        MY_LOCK = LockedByMe,
        // Checked out to the current user in the repository, with no checked-out copy in the cache.
        CMS_LOCK = 2,
        // A checked-out copy in the cache for a file the repository shows as not checked out.
        LOCAL_LOCK = 3
    }
}
