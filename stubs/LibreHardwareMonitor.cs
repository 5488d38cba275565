// Stand-in for LibreHardwareMonitorLib, which the NuGet registry reached here does not serve. It has
// no drivers: memory reads this Linux machine's /proc/meminfo (kB), each network interface its bytes
// received and sent in /proc/net/dev; CPU, GPU, motherboard and storage list no hardware.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LibreHardwareMonitor.Hardware
{
    public enum HardwareType { Memory, Network }

    public enum SensorType { Data }

    public record Sensor(string Identifier, string Name, SensorType SensorType, float? Value);

    public interface IHardware
    {
        string Name { get; }
        HardwareType HardwareType { get; }
        IEnumerable<Sensor> Sensors { get; }
        IEnumerable<IHardware> SubHardware { get; }
        void Update();
    }

    public class Computer
    {
        public bool IsCpuEnabled { get; set; }
        public bool IsGpuEnabled { get; set; }
        public bool IsMotherboardEnabled { get; set; }
        public bool IsStorageEnabled { get; set; }
        public bool IsMemoryEnabled { get; set; }
        public bool IsNetworkEnabled { get; set; }
        public List<IHardware> Hardware { get; } = [];

        public void Open()
        {
            if (IsMemoryEnabled)
            {
                Hardware.Add(new ProcHardware("Memory", HardwareType.Memory,
                    () => ReadProc("/proc/meminfo").Select(p => (p.Key, float.Parse(p.Value[0])))));
            }
            if (IsNetworkEnabled)
            {
                foreach (var name in ReadProc("/proc/net/dev").Keys)
                {
                    Hardware.Add(new ProcHardware(name, HardwareType.Network, () =>
                    {
                        var fields = ReadProc("/proc/net/dev")[name];
                        return [("Bytes Received", float.Parse(fields[0])), ("Bytes Sent", float.Parse(fields[8]))];
                    }));
                }
            }
        }

        public void Close() => Hardware.Clear();

        // Maps each "key: numbers" line of a /proc file to its numbers.
        private static Dictionary<string, string[]> ReadProc(string path) =>
            File.ReadLines(path).Where(line => line.Contains(':')).Select(line => line.Split(':', 2))
                .ToDictionary(p => p[0].Trim(), p => p[1].Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    internal class ProcHardware(string name, HardwareType type, Func<IEnumerable<(string, float)>> read) : IHardware
    {
        public string Name => name;
        public HardwareType HardwareType => type;
        public IEnumerable<Sensor> Sensors { get; private set; } = [];
        public IEnumerable<IHardware> SubHardware => [];

        // Reads the file again; when that fails, the sensors keep their last values.
        public void Update() =>
            Sensors = read().Select(s => new Sensor($"/{type}/{name}/{s.Item1}", s.Item1, SensorType.Data, s.Item2)).ToList();
    }
}
