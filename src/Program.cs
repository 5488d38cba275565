/*
 * Runs a command loop on standard input that returns hardware sensor readings as JSON lines. The
 * shared Computer is opened once before the loop and closed after it. Each command other than
 * "quit" gets one Response line on standard output. "read" walks each hardware item depth-first,
 * collecting one record per sensor. Errors come back as responses with ok false instead of ending
 * the loop.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using LibreHardwareMonitor.Hardware;

class Program
{
    /// <summary>
    /// Shared by every command; the flags choose which hardware groups are enabled.
    /// </summary>
    private static readonly Computer computer = new Computer
    {
        IsCpuEnabled = true,
        IsGpuEnabled = true,
        IsMotherboardEnabled = true,
        IsStorageEnabled = true,
        IsMemoryEnabled = true,
        IsNetworkEnabled = true,
    };

    static void Main()
    {
        try
        {
            computer.Open();
        }
        catch (Exception ex)
        {
            // If opening fails, the error is sent and Main returns before reading any command.
            WriteResponse(new Response { ok = false, error = ex.ToString() });
            return;
        }

        string? line;
        while ((line = Console.ReadLine()) != null)
        {
            // Trimming and lowercasing let "  PING " match "ping".
            line = line.Trim().ToLowerInvariant();

            try
            {
                if (line == "ping")
                {
                    WriteResponse(new Response { ok = true, data = "pong" });
                }
                else if (line == "read")
                {
                    var records = ReadSensors();
                    WriteResponse(new Response { ok = true, data = records });
                }
                else if (line == "quit")
                {
                    // The loop also ends when ReadLine returns null at end of input; both paths
                    // reach Close.
                    break;
                }
                else
                {
                    WriteResponse(new Response { ok = false, error = "Unknown command: " + line });
                }
            }
            catch (Exception ex)
            {
                // A failing command only reports its error, and later lines are still served.
                WriteResponse(new Response { ok = false, error = ex.ToString() });
            }
        }

        computer.Close();
    }

    private static List<SensorRecord> ReadSensors()
    {
        var records = new List<SensorRecord>();

        foreach (var hardware in computer.Hardware)
        {
            ReadHardwareRecursive(hardware, records);
        }

        return records;
    }

    private static void ReadHardwareRecursive(IHardware hardware, List<SensorRecord> records)
    {
        try
        {
            // A failed Update is swallowed, so this item's sensors and sub-hardware are still
            // listed.
            hardware.Update();
        }
        catch
        {
            // Some sensors may be temporarily unavailable. Keep reading others.
        }

        foreach (var sensor in hardware.Sensors)
        {
            records.Add(new SensorRecord
            {
                id = sensor.Identifier.ToString(),
                name = sensor.Name ?? "",
                type = sensor.SensorType.ToString(),
                value = sensor.Value,
                hardware_name = hardware.Name ?? "",
                hardware_type = hardware.HardwareType.ToString()
            });
        }

        // Recursing after the sensors puts a parent's records before its children's.
        foreach (var subHardware in hardware.SubHardware)
        {
            ReadHardwareRecursive(subHardware, records);
        }
    }

    private static void WriteResponse(Response response)
    {
        var json = JsonSerializer.Serialize(response);
        Console.WriteLine(json);
        // Flushing makes each reply reach the reader as soon as it is written.
        Console.Out.Flush();
    }
}
