/// <summary>
/// One sensor in a read reply, with the name and kind of the device that carries it.
/// </summary>
public class SensorRecord
{
    public string id { get; set; } = "";
    public string name { get; set; } = "";
    public string type { get; set; } = "";
    public float? value { get; set; }
    public string hardware_name { get; set; } = "";
    public string hardware_type { get; set; } = "";
}
