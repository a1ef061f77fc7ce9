/*
 * Data model for one content item of a title, with nested data tables and footnotes. It also holds
 * the loader that fetches a title's contents in one language as a dictionary.
 */
using Newtonsoft.Json;
using System.Security.Policy;

namespace _2020Election.Models
{
    internal class Content
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("image")]
        public string Image { get; set; }
        [JsonProperty("caption")]
        public string Caption { get; set; }
        [JsonProperty("parent_id")]
        public string Parent_Id { get; set; }
        [JsonProperty("sort_order")]
        public Decimal Sort_order { get; set; }
        [JsonProperty("image_option")]
        public string Image_option { get; set; }
        [JsonProperty("option")]
        public string Option { get; set; }
        [JsonProperty("data_tables")]
        public List<DataTable> DataTables { get; set; }
        [JsonProperty("footnotes")]
        public List<FootNote> FootNotes { get; set; }
        /// <summary>
        /// Builds the URL by appending to api_url, so api_url needs a trailing slash; with title_id
        /// "3" and lang "en" the appended part is "api/title/3/contents?lang=en". Returns null on a
        /// non-success status or when the body holds no contents.
        /// </summary>
        static internal async Task<Dictionary<string, Content>> LoadContents(string api_url, string title_id, string lang)
        {
            using HttpClient client = new HttpClient();
            Uri requestUri = new Uri($"{api_url}api/title/{title_id}/contents?lang={lang}");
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
                    if (responseObject.Contents != null)
                    {
                        return responseObject.Contents;
                    }
                }
            }catch(NullReferenceException e) { }
            return null;
        }
    }
}
