/*
 * Tests the palette converter end to end by running its built dll through dotnet in a child
 * process. Input palettes are written as text files at unique temp paths, and checks read either
 * the output file the program writes or its captured standard output. A successful conversion is
 * judged on the exact text of the output file; failures are judged on the start of standard output
 * and on no output file being created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class ConvPal16Tests
{
    // Runs the built program as a user does; its error paths call Environment.Exit.
    static string Run(params string[] args)
    {
        // Only standard output is redirected, so anything the program writes to standard error is
        // not seen by these assertions.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "convpal16.dll"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        // Standard output is read to the end before WaitForExit, so a full pipe buffer cannot
        // stall the child while the test waits for it.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    static string TempPath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    static string WritePalette(string count, string colours)
    {
        string path = TempPath();
        // Writes the header lines, then the count line, then each comma-separated colour on its
        // own CRLF-terminated line; for example, "1 2 3, 4 5 6" becomes two lines.
        File.WriteAllText(path, "JASC-PAL\r\n0100\r\n" + count + "\r\n" + colours.Replace(", ", "\r\n") + "\r\n");
        return path;
    }

    [Fact]
    public void ConvertsPaletteToTwoDwLinesOfRgb1555()
    {
        string pal = WritePalette("16", "0 0 0, 255 255 255, 128 128 128, 255 0 0, 0 255 0, 0 0 255, 255 255 0, 0 255 255, "
            + "255 0 255, 8 8 8, 16 32 64, 64 32 16, 100 150 200, 200 150 100, 1 2 3, 254 253 252");
        string inc = TempPath();
        Run(pal, inc);
        Assert.Equal("; 4 bit palette (RGB1555)\r\n"
            + "\t.dw $8000,$FFFF,$C210,$FC00,$83E0,$801F,$FFE0,$83FF\r\n"
            + "\t.dw $FC1F,$8421,$8888,$A082,$B258,$E24C,$8000,$FFFF", File.ReadAllText(inc));
    }

    [Fact]
    public void RefusesMissingArgumentsAndInvalidInput()
    {
        Assert.StartsWith("Usage: convpal16.exe <palfile> <outfile>", Run());

        string inc = TempPath();
        // A fresh temp path that is never written, so this input file does not exist.
        Assert.StartsWith("Invalid input file. Ensure PSP7 format.", Run(TempPath(), inc));

        // The count line says 15 while sixteen colours follow, and the test expects this mismatch
        // alone to be rejected.
        string pal = WritePalette("15", string.Join(", ", Enumerable.Repeat("1 2 3", 16)));
        Assert.StartsWith("Invalid input file. Ensure PSP7 format.", Run(pal, inc));
        // Both failing runs share this output path, so neither may have created it.
        Assert.False(File.Exists(inc));
    }
}
