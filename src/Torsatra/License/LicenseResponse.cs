/*
 * Holds one server reply tied to the key that was sent. The one-argument constructor leaves the
 * tagged properties for JsonApi.ParseAttributes to fill through their JsonApiAttribute names. The
 * three-argument constructor builds a local failure that has only a status and a message.
 */
using System;
using Torsatra.JsonApi.Attributes;

namespace Torsatra.License
{
    public class LicenseResponse
    {
        public LicenseResponse(string licenseKey)
        {
            LicenseKey = licenseKey;
        }

        public LicenseResponse(string licenseKey, LicenseResponseStatus statusCode, string message)
        {
            LicenseKey = licenseKey;
            Code = statusCode;
            Message = message;
        }

        /// <summary>
        /// Not read from JSON; it is copied from the request so that handlers can store the key
        /// they sent.
        /// </summary>
        public string LicenseKey { get; private set; }

        [JsonApiAttribute("code", StringComparison.Ordinal)]
        public LicenseResponseStatus Code { get; private set; }

        [JsonApiAttribute("message", StringComparison.Ordinal)]
        public string Message { get; private set; }

        [JsonApiAttribute("activation_code", StringComparison.Ordinal)]
        public string ActivationCode { get; private set; }

        [JsonApiAttribute("scheme_id", StringComparison.Ordinal)]
        public string SchemeId { get; private set; }

        [JsonApiAttribute("scheme_title", StringComparison.Ordinal)]
        public string SchemeTitle { get; private set; }

        /// <summary>
        /// Tagged with two JSON names, so the property can be filled from either license_expires or
        /// expires.
        /// </summary>
        [JsonApiAttribute("license_expires", StringComparison.Ordinal)]
        [JsonApiAttribute("expires", StringComparison.Ordinal)]
        public string LicenseExpires { get; private set; }

        /// <summary>
        /// Parsed as an int; LicenseInfo.SetLicense copies it into the long NextCheck field of the
        /// stored record.
        /// </summary>
        [JsonApiAttribute("next_check", StringComparison.Ordinal)]
        public int NextCheck { get; private set; }
    }
}
