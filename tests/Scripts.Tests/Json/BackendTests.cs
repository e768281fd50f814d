/*
 * Checks the command pack and backend result types. Commands take ids from a pluggable generator,
 * packs save to and load from a JSON file, and results are parsed from deserialized dictionaries.
 * The constructor installs a Counter starting at 40, so the first command in each test gets id 41.
 * Dispose installs a fresh Counter so later tests do not inherit the count.
 */
using System;
using System.Collections;
using System.IO;
using ALNOMEX;
using Xunit;

public class BackendTests : IDisposable
{
    /// <summary>
    /// Id generator that increments Last and returns it, so the first call yields Last + 1.
    /// </summary>
    class Counter : ISequentalIdGenerator
    {
        public long Last;
        public long GetNextId() { return ++Last; }
    }

    public BackendTests() { Command.SetupIdGenerator(new Counter { Last = 40 }); }
    public void Dispose() { Command.SetupIdGenerator(new Counter()); }

    [Fact]
    public void PackIsSavedAndLoaded()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // Ids are drawn in construction order, so buy gets 41 and sell gets 42.
        new CommandsPack(new Command("buy", new { item = "sword", count = 2 }), new Command("sell")).Save(file);
        var pack = CommandsPack.Load(file);
        File.Delete(file);
        Assert.Equal(2, pack.Count);
        var buy = new JsonObject((IDictionary)pack[0]);
        Assert.Equal("buy", buy.GetString("cmd"));
        Assert.Equal(41, buy.GetInt("id"));
        Assert.Equal(2, buy.GetObject("data").GetInt("count"));
        // The file was deleted above, and loading a missing file gives an empty pack rather than
        // throwing.
        Assert.Empty(CommandsPack.Load(file));
    }

    [Fact]
    public void CommandHasIdTimeAndSignedData()
    {
        var c = new Command("pay", new JsonObject { { "sign", "key" } });
        Assert.Equal(41, c.Id);
        Assert.InRange(DateTime.Now - c.Time, TimeSpan.Zero, TimeSpan.FromSeconds(5));
        // A "sign" entry in the data is replaced by the MD5 of its value followed by the command's
        // time string.
        Assert.Equal(("key" + (string)c["time"]).MD5(), c.Data["sign"]);
        // The Time setter keeps the value down to the millisecond.
        c.Time = new DateTime(2020, 1, 2, 3, 4, 5, 6);
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, 6), c.Time);
        Assert.Throws<ArgumentNullException>(() => Command.SetupIdGenerator(null));
    }

    [Fact]
    public void PackTakesOnlyCommandsAndChecksRanges()
    {
        var pack = new CommandsPack(new Command("a"), new Command("b"), new Command("c"));
        // The object overload of Add rejects anything that is not a Command.
        Assert.Throws<ArgumentException>(() => pack.Add((object)new JsonObject()));
        var range = pack.Range(1, 2);
        Assert.Equal(new[] { "b", "c" }, new[] { ((Command)range[0]).Name, ((Command)range[1]).Name });
        // Range follows list bounds on three items. Start 3 with count 0 sits at the end and is
        // empty. Start -1, start 4 (reported as startIndex) and start 2 with count 2 all throw.
        Assert.Empty(pack.Range(3, 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => pack.Range(-1, 1));
        Assert.Equal("startIndex", Assert.Throws<ArgumentOutOfRangeException>(() => pack.Range(4, 0)).ParamName);
        Assert.Throws<ArgumentOutOfRangeException>(() => pack.Range(2, 2));
        // Removing the first two leaves only c. A RemoveRange that runs past the end throws and
        // leaves the pack unchanged.
        pack.RemoveRange(0, 2);
        Assert.Equal("c", ((Command)pack[0]).Name);
        Assert.Throws<ArgumentOutOfRangeException>(() => pack.RemoveRange(0, 2));
        Assert.Single(pack);
    }

    [Fact]
    public void ResultReadsTimeAndWrapsParts()
    {
        var r = new BackEndResult((IDictionary)MiniJSON.Json.Deserialize(
            "{\"timeExecTotal\":0.25,\"commands\":[{}],\"fatalError\":{\"status\":\"Fatal\",\"code\":\"ServerError\",\"message\":\"m\"}}"));
        Assert.Equal(0.25, r.timeExecTotal);
        Assert.Single(r.result);
        Assert.Equal(CommandCode.ServerError, r.fatalError.code);
        Assert.Equal("m", r.fatalError.message);
        r.result = null;
        r.fatalError = null;
        // With result and fatalError set to null, ToString writes only timeExecTotal.
        Assert.Equal("{\"timeExecTotal\":0.25}", r.ToString());
        // timeExecTotal also accepts a numeric string and an integral MiniJSON number, converting
        // both to double.
        Assert.Equal(1.5, new BackEndResult(new Hashtable { { "timeExecTotal", "1.5" } }).timeExecTotal);
        Assert.Equal(2.0, new BackEndResult((IDictionary)MiniJSON.Json.Deserialize("{\"timeExecTotal\":2}")).timeExecTotal);
        var failed = new BackEndResult(CommandStatus.Error, CommandCode.NetworkError, "net");
        Assert.Equal(CommandStatus.Error, failed.fatalError.status);
        // The error constructor sets fatalError and leaves timeExecTotal at 0.
        Assert.Equal(0.0, failed.timeExecTotal);
    }
}
