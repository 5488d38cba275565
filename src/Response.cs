/// <summary>
/// JSON reply envelope: ok flag, error text on failure, data on success.
/// </summary>
public class Response
{
    public bool ok { get; set; }
    public string? error { get; set; }
    public object? data { get; set; }
}
