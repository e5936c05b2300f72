namespace Torsatra.License
{
    /// <summary>
    /// The server's "code" values in upper case. UNKNOWN_FORMAT comes first so a response without a
    /// code is never read as OK.
    /// </summary>
    public enum LicenseResponseStatus
    {
        UNKNOWN_FORMAT,
        OK,
        NETWORK_ERROR,
        LICENSE_EMPTY,
        LICENSE_NOT_FOUND,
        LICENSE_DISABLED,
        LICENSE_EXPIRED,
        NO_ACTIVATION_FOUND,
        NO_SPARE_ACTIVATIONS,
        NO_REACTIVATION_ALLOWED
    }
}
