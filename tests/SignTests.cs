using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each test runs the built example as a player would, in a new folder with its own config file.
public class SignTests
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private string ConfigPath => Path.Combine(folder, "BepInEx", "config", "Sign_Config.cfg");

    private string Run(string config, params string[] args)
    {
        if (config != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, "[General]\n" + config + "\n");
        }
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        args.ToList().ForEach(start.ArgumentList.Add);
        using Process example = Process.Start(start);
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        return output;
    }

    [Fact]
    public void ItemsListsTheClosestChestWithStacksAddedUpOnALightSign()
    {
        Assert.Equal("Items :\nWood: 50\nStone: 5\n\ntext black, board white, font Arial.ttf, scale (2.6, 5, 1)\n",
            Run(null, "2:Wood=20,Wood=30,Stone=5", "4:Resin=3", "/items"));
    }
}
