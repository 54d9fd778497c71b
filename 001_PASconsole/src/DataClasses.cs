/*
 * Holds plain data classes; the AppSettingsString chain mirrors the Kestrel, Endpoints, Http, Url
 * path of appsettings.json, which Program.Run reads to find the server address.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.Json;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Caching.Memory;
using OrchardCore.Localization;
using Microsoft.AspNetCore.SignalR.Client;
using System.Security.Cryptography.X509Certificates;

namespace PAS_console
{
    /// <summary>
    /// Every level is nullable, so a missing section deserializes to null rather than failing.
    /// Property names must match the JSON keys exactly, since Run deserializes with default
    /// options, which compare names case-sensitively.
    /// </summary>
    public class AppSettingsString
    {
        public PAKestrelString? Kestrel { get; set; }
    }

    public class PAKestrelString
    {
        public PAEndpointsString? Endpoints { get; set; }
    }

    public class PAEndpointsString
    {
        public PAHttpString? Http { get; set; }
    }

    public class PAHttpString
    {
        public string? Url { get; set; }
    }

    public class RSAPublicKey
    {
        public string? key { get; set; }
        public string? url { get; set; }
    }


    // 입력에서 처리할 record
    public class InputRecord
    {
        public int length = 0;
        public int start = 0;

    }
}
