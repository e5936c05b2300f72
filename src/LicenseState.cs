public enum LicenseState
{
    NO_LICENCE,
    ACTIVATE
}
