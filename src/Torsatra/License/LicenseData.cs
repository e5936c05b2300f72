namespace Torsatra.License
{
    public class LicenseData
    {
        public string ActivationCode { get; set; } = string.Empty;
        public string HardwareId { get; set; } = string.Empty;
        public long LastCheck { get; set; }
        public int License { get; set; }
        public string LicenseKey { get; set; } = string.Empty;
        public long NextCheck { get; set; }
        public string SchemeId { get; set; } = string.Empty;
        public string ExpiresDate { get; set; } = string.Empty;
    }
}
