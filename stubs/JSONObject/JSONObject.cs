// Stand-in for the JSONObject library that MuseuVirtualApi uses: its one called constructor, parsing
// with System.Text.Json. Text that is not JSON, such as a request's error, is kept as a JSON string.
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement value;

    public JSONObject(string text)
    {
        try
        {
            this.value = JsonDocument.Parse(text).RootElement;
        }
        catch (JsonException)
        {
            this.value = JsonSerializer.SerializeToElement(text);
        }
    }

    public override string ToString() => this.value.GetRawText();
}
