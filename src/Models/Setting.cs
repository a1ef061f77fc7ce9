/*
 * A name/value setting record, plus a loader that fetches the settings map from the API.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _2020Election.Models
{
  class Setting
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("value")]
        public string? Value { get; set; }

        /// <summary>
        /// Sends a GET to api_url + "api/settings", so api_url must end with a separator: "base/"
        /// gives "base/api/settings". A success status with a settings member returns that map. A
        /// failure status, a body that deserializes to null or a missing member returns null. Only
        /// NullReferenceException is caught, so other exceptions reach the caller.
        /// </summary>
        public static async Task<Dictionary<string, Setting>?> LoadSettings(string api_url)
        {
            using HttpClient client = new HttpClient();

            Uri uri = new Uri(api_url + "api/settings");
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Get;
            request.RequestUri = uri;

            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    string responseObjectString = await response.Content.ReadAsStringAsync();
                    ResponseObject? responseObject = JsonConvert.DeserializeObject<ResponseObject>(responseObjectString);

                    if (responseObject != null && responseObject.Settings != null)
                    {
                        return responseObject.Settings;
                    }
                }
            }
            catch (NullReferenceException)
            {
                 return null;
            }

            return null;
        }
    }
}
