/*
 * Runs the example as a separate dotnet process in the test's own folder and checks what it prints
 * to standard output. Run writes the given settings into the plug-in's config file before the
 * start, or writes none so that the loader fills in its defaults. The remaining arguments place
 * chests and then set sign texts, in that order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Each test runs the built example as a player would, in a new folder with its own config file.
public class SignTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own temporary folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Matches the loader's relative path BepInEx/config/&lt;GUID&gt;.cfg, because the example runs
    /// with this folder as its working directory.
    /// </summary>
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
        // Reading the whole output before WaitForExit keeps the child from blocking on a full
        // output pipe.
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        return output;
    }

    [Fact]
    public void ItemsListsTheClosestChestWithStacksAddedUpOnALightSign()
    {
        // The chest at 2 is closer than the one at 4, so only it is listed, and its two Wood
        // stacks add up to 50.
        Assert.Equal("Items :\nWood: 50\nStone: 5\n\ntext black, board white, font Arial.ttf, scale (2.6, 5, 1)\n",
            Run(null, "2:Wood=20,Wood=30,Stone=5", "4:Resin=3", "/items"));
    }

    [Fact]
    public void LoadWritesTheSettingsAndTouchesNoSignWhenDisabled()
    {
        Run(null);
        string config = File.ReadAllText(ConfigPath);
        Assert.Contains("[General]", config);
        Assert.Contains("Mod_Enable = True", config);
        Assert.Contains("Chest_Detection_Range = 5", config);
        Assert.Contains("Player_Detection_Range = 16", config);
        Assert.StartsWith("/items\n", Run("Mod_Enable = false", "2:Wood=1", "/items"));
    }

    [Fact]
    public void ItemsAllMergesEveryChestInRange()
    {
        // With the default range of 5, the chest at 6 is left out, and Wood from the other two
        // chests adds up to 21.
        Assert.Equal("Items :\nWood: 21\nStone: 5\nResin: 3\n\ntext black, board white, font Arial.ttf, scale (2.6, 5, 1)\n",
            Run(null, "2:Wood=20,Stone=5", "4:Wood=1,Resin=3", "6:Flint=9", "/items all"));
    }

    [Fact]
    public void ItemsNightShowsWhiteTextOnABlackBoard()
    {
        Assert.Equal("Items :\nWood: 20\n\ntext white, board black, font Arial.ttf, scale (2.6, 5, 1)\n" +
            "Items :\nWood: 20\nResin: 3\n\ntext white, board black, font Arial.ttf, scale (2.6, 5, 1)\n",
            Run(null, "2:Wood=20", "4:Resin=3", "/items night", "/items night all"));
    }

    [Fact]
    public void StopGivesTheSignItsOwnLookBack()
    {
        Assert.EndsWith("\n...\ntext black, board white, font Default, scale (1, 1, 1)\n", Run(null, "2:Wood=20", "/items", "/stop"));
    }

    [Theory]
    [InlineData(null, "No chest near\n", "6:Wood=1", "/items")]
    [InlineData(null, "Items :\nNo Items\n", "2:", "4:Wood=1", "/items")]
    [InlineData("Player_Detection_Range = -1", "Items :\n\ntext", "2:Wood=1", "/items")]
    [InlineData(null, "Items :\nBlueberries_a 1 H 8\nB 2             I 9\nC 3             J 10\nD 4             K 11\n" +
        "E 5             L 12\nF 6             M 13\nG 7             N 14\n\ntext",
        "2:Blueberries_and_more=1,B=2,C=3,D=4,E=5,F=6,G=7,H=8,I=9,J=10,K=11,L=12,M=13,N=14,O=15", "/items")]
    [InlineData(null, "Items :\nA 101             H 8\n", "2:A=1,B=2,C=3,D=4,E=5,F=6,G=7,H=8,I=9,J=10,K=11,L=12,M=13,N=14,A=100", "/items")]
    [InlineData(null, "Items :\nA 7             H 8\nB 3 ", "2:A=1,B=2,C=3,D=4,E=5,F=6,G=7,H=8,I=9,J=10,K=11,L=12,M=13,N=14,A=5", "4:A=1,B=1", "/items all")]
    public void ListingRules(string config, string expected, params string[] args)
    {
        // Only the start of the output is compared, so a case can stop before the style line.
        Assert.StartsWith(expected, Run(config, args));
    }
}
