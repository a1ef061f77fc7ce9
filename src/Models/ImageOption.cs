/*
 * Deserialized image layout options: caption position, caption alignment and image height, all
 * kept as strings.
 */
using Newtonsoft.Json;

namespace _2020Election.Models
{
    internal class ImageOption
    {
        [JsonProperty("caption_position")]
        public string CaptionPosition { get; set; }
        [JsonProperty("caption_align")]
        public string CaptionAlign { get; set; }
        [JsonProperty("image_height")]
        public string ImageHeight { get; set; }
    }
}
