/*
 * Deserialized table node with layout fields such as spans, alignment, colours and font size, plus
 * child lists for rows and cells.
 */
using Newtonsoft.Json;

namespace _2020Election.Models
{
    internal class DataTable
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("content_id")]
        public int Content_id { get; set; }
        [JsonProperty("tag")]
        public string tag { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("width")]
        public int Width { get; set; }
        /// <summary>
        /// These integer spans become 0 when the JSON omits them.
        /// </summary>
        [JsonProperty("colspan")]
        public int Colspan { get; set;}
        [JsonProperty("rowspan")]
        public int Rowspan { get; set; }
        [JsonProperty("valign")]
        public string Valign { get; set; }
        [JsonProperty("halign")]
        public string Halign { get; set; }
        [JsonProperty("table_color")]
        public string Table_color { get; set; }
        [JsonProperty("text_color")]
        public string Text_color { get; set; }
        [JsonProperty("font_size")]
        public string font_size { get; set; }
        [JsonProperty("parent_id")]
        public string Parent_id { get; set; }
        [JsonProperty("remark")]
        public string Remark { get; set; }
        [JsonProperty("option")]
        public string Option { get; set; }
        /// <summary>
        /// Decimal sort order, unlike the int that Language uses.
        /// </summary>
        [JsonProperty("sort_order")]
        public decimal Sort_order { get; set; }

        /// <summary>
        /// These two lists have no JsonProperty, so Json.NET fills them from keys that match the
        /// property names, compared without regard to case.
        /// </summary>
        public List<DataTable> datarows { get; set; }
        public List<DataTable> datacells { get; set; }
    }
}
