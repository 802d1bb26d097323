/*
 * Checks that TablePool.Build still fills its tables from the local bundle at bundlePathlocal when
 * the remote bundlePath gives no usable bundle. It also checks which Dic rows the pool keeps.
 * WriteBundle writes each local bundle as a JSON object that maps table file names to arrays of
 * rows.
 */
using System.IO;
using LantaVio.Table;
using Xunit;

public class TableTests
{
    private static string WriteBundle(string dicRows)
    {
        // The Guid suffix gives each call its own file in Game.DataPath.
        string path = Path.Combine(Game.DataPath, "test-table-" + System.Guid.NewGuid().ToString("N"));
        // Only the Dic table gets rows; Res and Clash are written as empty arrays.
        File.WriteAllText(path, "{\"Dic.json.txt\": [" + dicRows + "], \"Res.json.txt\": [], \"Clash.json.txt\": []}");
        return path;
    }

    [Fact]
    public void BuildSkipsHeaderRowsKeepsTheFirstOfARepeatedIdSkipsABadRowAndFallsBackToTheLocalBundle()
    {
        Game.Launch();
        TablePool pool = new TablePool();
        pool.bundlePath = "file://" + Path.Combine(Game.DataPath, "no-such-table");
        pool.bundlePathlocal = WriteBundle(
            "{\"id\": 1, \"CN\": \"header\"}, {\"id\": 2, \"CN\": \"header\"}, {\"id\": 3, \"CN\": \"header\"}, {\"id\": 4, \"CN\": \"header\"}," +
            "{\"id\": 5, \"CN\": \"first\"}, {\"id\": 5, \"CN\": \"second\"}, {\"CN\": \"no id\"}, {\"id\": 6, \"CN\": \"after\"}");

        string log = Game.LogOf(() => Game.Run(pool.Build()));

        Assert.True(pool.HasBuilt);
        // The first four rows are skipped as headers, so ids 1 to 4 never reach the pool.
        Assert.Null(pool.GetDataByKey<Dic>(1));
        Assert.Null(pool.GetDataByKey<Dic>(4));
        Assert.Equal("first", pool.GetDataByKey<Dic>(5).CN);
        Assert.Equal("after", pool.GetDataByKey<Dic>(6).CN);
        // Two entries remain: the first row with id 5 and the row with id 6; the second id 5 row
        // and the row without an id are dropped.
        Assert.Equal(2, pool.GetPoolSize(typeof(Dic)));
        Assert.Contains("www.error::", log);
        Assert.Contains("LantaVio.Table.Dic ERROR!!! line 8", log);

        // A download that gives no bundle falls back too.
        pool = new TablePool();
        string notABundle = Path.Combine(Game.DataPath, "not-a-bundle");
        File.WriteAllText(notABundle, "not a bundle");
        pool.bundlePath = "file://" + notABundle;
        // Four empty objects take the header places, so id 7 is the first data row.
        pool.bundlePathlocal = WriteBundle("{}, {}, {}, {}, {\"id\": 7, \"CN\": \"local\"}");
        Game.Run(pool.Build());
        Assert.True(pool.HasBuilt);
        Assert.Equal("local", pool.GetDataByKey<Dic>(7).CN);
    }
}
