/*
 * Title node as the API sends it, with links to neighbouring and child titles, plus two loaders
 * that fetch either the title list for a language or one title. Both loaders read the shared
 * ResponseObject envelope. When the response lacks what they need, they return null rather than an
 * empty result.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _2020Election.Models
{
    class Title
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string? Name { get; set; }

        /// <summary>
        /// LoadViews.LoadTitles shows a title only under the parent whose id equals this value, so
        /// this field decides which list a title appears in.
        /// </summary>
        [JsonProperty("parent_id")]
        public int ParentId { get; set; }

        [JsonProperty("description")]
        public string? Description { get; set; }

        [JsonProperty("previous_title")]
        public Title? PreviousTitle { get; set; }

        [JsonProperty("next_title")]
        public Title? NextTitle { get; set; }

        [JsonProperty("child_titles")]
        public List<Title>? ChildTitles { get; set; }

        /// <summary>
        /// Requests api/titles?lang=... relative to api_url and returns the titles member. Only
        /// NullReferenceException is caught, so other exceptions propagate.
        /// </summary>
        internal static async Task<List<Title>?> LoadTitles(string api_url, string lang)
        {
            using HttpClient client = new HttpClient();

            Uri uri = new Uri(api_url + "api/titles?lang=" + lang);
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

                    if (responseObject != null && responseObject.Titles != null)
                    {
                        return responseObject.Titles;
                    }
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Requests one title at api/title/{title_id}?lang=... relative to api_url. Unlike
        /// LoadTitles, it catches any exception and returns null, so a null result covers both a
        /// failed request and a missing title.
        /// </summary>
        internal static async Task<Title?> LoadTitle(string api_url, string title_id, string lang)
        {
            using HttpClient client = new HttpClient();

            Uri uri = new Uri($"{api_url}api/title/{title_id}?lang={lang}");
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

                    if (responseObject != null && responseObject.Title != null)
                    {
                        return responseObject.Title;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
