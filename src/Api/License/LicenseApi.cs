/*
 * Asks a remote license service over HTTP whether each module may run. GetFullLicenseInfo must run
 * first, because it fills the cached response and the ServerFailed flag that IsLicenseValid,
 * ModuleExist, Message, ValidDate and Modules all read. When the server cannot be reached or
 * answers with an error status, every module counts as licensed. When the cached response is null,
 * no module does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using PelneRel.Api.Models;
using PelneRel.Database.Models;
using Newtonsoft.Json;

namespace PelneRel.Api.License
{
    public class LicenseApi
    {
        /// <summary>
        /// Maps each module to the upper-case names the service may return for it. ModuleExist
        /// throws if a module is missing from this map and the response lists any name.
        /// </summary>
        public static Dictionary<ModulesEnum, HashSet<string>> ModuleToName = new Dictionary<ModulesEnum, HashSet<string>>()
        {
            { ModulesEnum.Subiekt, new HashSet<string>() { "SUBIEKTGT" } },
            { ModulesEnum.PelneRelClassic, new HashSet<string>() { "FISCAL_SELLASIST", "FISCAL_APILO" } }
        };
        private HttpClient client;
        private string licenseApiUrl = "https://panel.fiscal-license.example/api/license/";

        public LicenseApi()
        {
            client = new HttpClient();
            client.BaseAddress = new Uri(licenseApiUrl);
        }

        private LicenseResponse _licenseResponse { get; set; }

        public bool ServerFailed { get; set; }

        public string Message => _licenseResponse?.Message ?? "Brak informacji o licencji";

        /// <summary>
        /// Gives DateTime.MinValue when no response has been loaded.
        /// </summary>
        public DateTime ValidDate => _licenseResponse?.ValidTo.ToLocalTime().DateTime ?? DateTime.MinValue;
        public HashSet<string> Modules => _licenseResponse?.Modules ?? new HashSet<string>();

        public async Task GetFullLicenseInfo(string licenseKey, string appVersion, string appType)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                throw new Exception("Brak Klucza licencyjnego przy sprawdzaniu licencji!");
            }
            try
            {
                var response = await client.GetAsync($"check?licenseKey={licenseKey}&appVersion={appVersion}&appType={appType}");

                // A 404 is handled like success and its body is parsed. Any other non-success
                // status marks the server as failed and leaves the earlier cached response in
                // place.
                if (response.StatusCode == HttpStatusCode.NotFound || response.IsSuccessStatusCode)
                {
                    ServerFailed = false;
                }
                else
                {
                    ServerFailed = true;
                    return;
                }

                var responseBody = await response.Content.ReadAsStringAsync();
                _licenseResponse = JsonConvert.DeserializeObject<LicenseResponse>(responseBody);
            }
            catch (Exception)
            {
                // Network and parse errors also set ServerFailed, which IsLicenseValid treats as a
                // pass.
                ServerFailed = true;
            }
        }

        public bool IsLicenseValid(ModulesEnum module)
        {
            if (ServerFailed)
            {
                return true;
            }

            if (_licenseResponse == null)
            {
                return false;
            }
            // Only Trial and Active grant use; any other status fails every module.
            if (!new[] { StatusEnum.Trial, StatusEnum.Active }.Contains(_licenseResponse.Status))
            {
                return false;
            }

            if (!ModuleExist(module))
            {
                // Replaces the cached message, so Message then lists the module names the key does
                // cover.
                this._licenseResponse.Message = $"Brak licencji dla {module}. Licencja aktywna dla: {string.Join(", ", this.Modules)}";
                return false;
            }

            return true;
        }

        public bool ModuleExist(ModulesEnum module)
        {
            // Each returned name is upper-cased before the lookup, so a lower-case name from the
            // service still matches. No response gives false.
            return _licenseResponse?.Modules.Any(x => ModuleToName[module].Contains(x.ToUpper())) ?? false;
        }
    }
}
