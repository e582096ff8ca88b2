namespace Alachisoft.NCache.Automation.Util
{
    /// <summary>
    /// Whether a user or group is a node administrator or a user of one cache.
    /// </summary>
    public enum AccessLevelSecurity
    {
        Admin,
        Cache
    }

    public enum BinaryChoice
    {
        Yes,
        No
    }

    /// <summary>
    /// The kind of key given for activation: a licence key or an evaluation extension key.
    /// </summary>
    public enum KeyTypeParam
    {
        License,
        Extension
    }

    /// <summary>
    /// The types a machine can be registered as for evaluation.
    /// </summary>
    public enum RegisterationType
    {
        CacheServer,
        RemoteClient,
        Developer
    }

    /// <summary>
    /// The types a machine can be activated as.
    /// </summary>
    public enum ActivationRegisterationType
    {
        CacheServer,
        RemoteClient
    }

    /// <summary>
    /// The cache settings that Set-CacheConfiguration can change.
    /// </summary>
    public enum CacheSettingsParam
    {
        AutoStart
    }

    /// <summary>
    /// When a loader dataset is refreshed: at once or at the loader's next refresh interval.
    /// </summary>
    public enum RefreshPreference
    {
        RefreshNow,
        RefreshOnNextInterval
    }

    /// <summary>
    /// How a client cache keeps its data: as objects or serialized.
    /// </summary>
    public enum ClientCacheFormat
    {
        Object,
        Serialized
    }
}
