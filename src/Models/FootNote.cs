/*
 * Footnote text tied to a title and a language by id, deserialized inside a content item's
 * footnotes list.
 */
using Newtonsoft.Json;

namespace _2020Election.Models
{
    internal class FootNote
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("title_id")]
        public int TitleId { get; set; }
        [JsonProperty("language_id")]
        public int LanguageId { get; set; }
    }
}
