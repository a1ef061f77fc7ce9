/*
 * Model for a language entry with its name, code, image and a set of per-language text fields. It
 * also holds the loader that fetches all languages from the API as a dictionary keyed by the JSON
 * object's keys. MainPage calls the loader at startup and lists the values in dictionary
 * enumeration order.
 */
using Newtonsoft.Json;

namespace _2020Election.Models
{
    internal class Language
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// MainPage's placeholder entry leaves Code null, which marks it as no real language.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("image")]
        public string Image { get; set; }
        [JsonProperty("heading")]
        public string Heading { get; set; }
        [JsonProperty("previous")]
        public string Previous { get; set; }
        [JsonProperty("next")]
        public string Next { get; set; }
        [JsonProperty("start")]
        public string Start { get; set; }
        [JsonProperty("end")]
        public string End { get; set; }
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("no")]
        public string No { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("navigationbar")]
        public string NavigationBar { get; set; }
        [JsonProperty("sort_order")]
        public int Sort_order { get; set; }     
        
        /// <summary>
        /// Appends "api/languages" to api_url, so api_url needs a trailing slash; each call creates
        /// its own HttpClient and disposes it.
        /// </summary>
        static internal async Task<Dictionary<string, Language>> LoadLanguages(string api_url)
        {
            using HttpClient client = new HttpClient();
            Uri requestUri = new Uri(api_url + "api/languages");
            HttpRequestMessage request = new HttpRequestMessage()
            {
                Method = HttpMethod.Get,
                RequestUri = requestUri
            };
            try
            {
                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    ResponseObject responseObject = JsonConvert.DeserializeObject<ResponseObject>(content);
                    // A successful response without languages also returns null, which MainPage
                    // reports to the user.
                    if (responseObject.Languages != null)
                    {
                        return responseObject.Languages;
                    }                    
                }
            }
            catch (NullReferenceException e) { }
            return null;
        } 
    }
}
