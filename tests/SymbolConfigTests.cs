/*
 * Checks SymbolConfig's two file maps, keyed by backslash paths. File fills MyData and file fills
 * MyDataNew, and VIPData lists the VIP keys with the highest number first. Once there are at least
 * two init entries, SortData keeps only the D entry and the init entries, with D first and the
 * inits by descending number. DataMT7's SortData drops other keys even when there is a single init
 * entry.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SymbolConfigTests
{
    [Fact]
    public void SortDataKeepsDFirstThenInitsHighestFirstAndListsVIP()
    {
        var config = new SymbolConfig();
        foreach (var key in new[] { @"s\init\1", @"s\other", @"s\D", @"s\init\3", @"s\VIP\2", @"s\VIP\5" })
        {
            config.File = new KeyValuePair<string, string>(key, key + ".dat");
            // MyDataNew gets the same keys, and SortData reorders it together with MyData.
            config.file = new KeyValuePair<string, string>(key, key + ".new");
        }

        // VIPData gives VIP\5 before VIP\2 and can be called before SortData.
        Assert.Equal(new[] { @"s\VIP\5", @"s\VIP\2" }, config.VIPData());

        config.SortData();

        // The other and VIP keys are gone; D leads, then init\3 before init\1.
        Assert.Equal(new[] { @"s\D", @"s\init\3", @"s\init\1" }, config.MyData.Keys.ToArray());
        Assert.Equal(new[] { @"s\D", @"s\init\3", @"s\init\1" }, config.MyDataNew.Keys.ToArray());
        Assert.Equal(@"s\init\3.new", config.MyDataNew[@"s\init\3"]);
    }

    [Fact]
    public void FileIgnoresNullKeyAndOverwritesRepeatedKey()
    {
        var config = new SymbolConfig();
        // A null key is ignored, and a repeated key overwrites its value.
        config.File = new KeyValuePair<string, string>(null, "x");
        config.File = new KeyValuePair<string, string>(@"s\D", "old");
        config.File = new KeyValuePair<string, string>(@"s\D", "new");

        Assert.Single(config.MyData);
        Assert.Equal("new", config.MyData[@"s\D"]);
    }

    [Fact]
    public void SortDataThresholdsAndMissingD()
    {
        var config = new SymbolConfig();
        config.File = new KeyValuePair<string, string>(@"s\other", "o");
        config.File = new KeyValuePair<string, string>(@"s\init\1", "1");
        // With only one init entry, SortData leaves both entries in place.
        config.SortData();
        Assert.Equal(2, config.MyData.Count);

        config.File = new KeyValuePair<string, string>(@"s\init\2", "2");
        // A second init entry makes SortData drop the other key; with no D key the inits lead,
        // highest first.
        config.SortData();
        Assert.Equal(new[] { @"s\init\2", @"s\init\1" }, config.MyData.Keys.ToArray());
    }

    [Fact]
    public void DataMT7SortDataOrdersItsFiles()
    {
        var data = new DataMT7("1");
        data.MyData.Add(@"s\init\1", "1");
        data.MyData.Add(@"s\other", "o");
        data.SortData();
        // Unlike SymbolConfig, the other key is dropped here with only one init entry.
        Assert.Equal(new[] { @"s\init\1" }, data.MyData.Keys.ToArray());

        data.MyData.Add(@"s\init\4", "4");
        data.MyData.Add(@"s\D", "d");
        data.SortData();
        // Once D is present it goes first, ahead of init\4 and init\1.
        Assert.Equal(new[] { @"s\D", @"s\init\4", @"s\init\1" }, data.MyData.Keys.ToArray());
    }
}
