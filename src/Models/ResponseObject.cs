/*
 * One envelope shape for all API responses: each loader reads only the member its endpoint fills,
 * and absent keys stay null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Newtonsoft.Json;

namespace _2020Election.Models;

class ResponseObject
{
    [JsonProperty("settings")]
    public Dictionary<string, Setting>? Settings { get; set; }

    [JsonProperty("languages")]
    public Dictionary<string, Language>? Languages { get; set; }

    [JsonProperty("titles")]
    public List<Title>? Titles { get; set; }

    [JsonProperty("contents")]
    public Dictionary<string, Content>? Contents { get; set; }
    [JsonProperty("title")]
    public Title? Title { get; set; }
}
