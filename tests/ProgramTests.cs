/*
 * Runs the helper as a child process over standard input and output and checks its one-line JSON
 * replies. Each test starts a fresh process through Run and compares the lines that come back for
 * commands such as ping, read, an unknown command and quit.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using Xunit;

public class ProgramTests
{
    private const string Pong = "{\"ok\":true,\"error\":null,\"data\":\"pong\"}";

    /// <summary>
    /// Starts the helper as its users do, writes the command lines, closes input and reads the replies.
    /// </summary>
    private static (string[] lines, int exitCode) Run(string input)
    {
        var start = new ProcessStartInfo("dotnet", "Program.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start)!;
        process.StandardInput.Write(input);
        // Closing input is the end of input that lets the helper stop, so ReadToEnd below can
        // return.
        process.StandardInput.Close();
        // Output is read in full before WaitForExit, so a full output pipe cannot leave both
        // processes waiting.
        var lines = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        process.WaitForExit();
        return (lines, process.ExitCode);
    }

    [Fact]
    public void PingIgnoresCaseAndSurroundingSpaces()
    {
        Assert.Equal([Pong], Run(" PING \n").lines);
    }

    [Fact]
    public void ReadListsEverySensorAsRecord()
    {
        var reply = JsonDocument.Parse(Run("read\n").lines.Single()).RootElement;
        Assert.True(reply.GetProperty("ok").GetBoolean());
        var records = reply.GetProperty("data").EnumerateArray().ToList();
        // The field names must appear in exactly this order, the property order of SensorRecord.
        Assert.All(records, record => Assert.Equal(
            ["id", "name", "type", "value", "hardware_name", "hardware_type"],
            record.EnumerateObject().Select(field => field.Name)));
        Assert.Contains(records, record => record.GetProperty("hardware_type").GetString() == "Memory"
            && record.GetProperty("value").ValueKind == JsonValueKind.Number);
    }

    [Fact]
    public void UnknownCommandIsAnsweredWithErrorAndLoopGoesOn()
    {
        Assert.Equal(["{\"ok\":false,\"error\":\"Unknown command: foo\",\"data\":null}", Pong], Run("foo\nping\n").lines);
    }

    [Fact]
    public void QuitAndEndOfInputStopTheHelper()
    {
        // No second pong comes back, which shows that quit ends the loop.
        var (lines, exitCode) = Run("ping\nquit\nping\n");
        Assert.Equal([Pong], lines);
        Assert.Equal(0, exitCode);
        Assert.Equal(0, Run("").exitCode);
    }
}
