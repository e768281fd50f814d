/*
 * Checks that each logging call reaches AndroidJavaClass.calls with the expected level and text,
 * and that GetLog keeps recent lines. Also checks that exceptions reported before the logger is
 * initialized are held for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ALNOMEX;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class LogTests
{
    public LogTests() { EngineRunner.Reset(); }

    class Helper : ILogHelper { }

    [Fact]
    public void MessagesReachTheAndroidLogAndGetLog()
    {
        int id = Thread.CurrentThread.ManagedThreadId;
        // Only lines with a category carry the thread tag, which is empty on managed thread 1.
        var tag = id == 1 ? "" : " #" + id;
        Log.Write("Warning", "a{0}", 1);
        Log.Write("Other", "b");
        Log.Trace("t{0}", 1);
        Log.Error("e {0}", 2);
        Log.Warning("w{0}", "!");
        Log.WarningIfFail(() => true, "never");
        Log.WarningIfFail(() => false, "f {0}", 3);
        using (var ctx = Log.Enter("Error"))
            ctx.Append("in");
        new Helper().trace("h{0}", "t");
        new Helper().error("h{0}", "e");

        // Nine calls for ten logging statements, since WarningIfFail with a true condition logs
        // nothing. The Enter context logs its appended text when disposed.
        Assert.Equal(new[] { "LogWarning", "LogInfo", "LogInfo", "LogError", "LogWarning", "LogWarning", "LogError", "LogInfo", "LogError" },
            AndroidJavaClass.calls.Select(c => c.method));
        Assert.Equal(new[] { "[Warning]" + tag + ":  a1", "[Other]" + tag + ":  b", "t1", "e 2", "w!", "f 3", "[Error]" + tag + ":  in",
                "[Helper]" + tag + ":  ht", "Helper: he" },
            AndroidJavaClass.calls.Select(c => (string)c.args[1]));
        // Line breaks are compared without carriage returns.
        Assert.EndsWith("w!\nf 3\n[Error]" + tag + ":  in\n[Helper]" + tag + ":  ht\nHelper: he\n", Log.GetLog().Replace("\r", ""));
    }

    [Fact]
    public void GetLogKeepsTheLastHundredLines()
    {
        for (int i = 0; i < 105; i++)
            Log.Trace("line " + i);
        var lines = Log.GetLog().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(100, lines.Length);
        Assert.Equal("line 5", lines[0].Trim());
        Assert.Equal("line 104", Log.GetLog(true).Split('\n')[0].Trim());
    }

    [Fact]
    public void ExceptionLoggerKeepsReportsUntilInitialized()
    {
        var kept = new Exception("kept");
        var later = new Exception("later");
        var got = new List<(Exception, bool)>();
        Log.ReportException(kept, true);
        ExceptionLogger.Initialize((e, save) => got.Add((e, save)));
        // The held report arrives on Initialize with its flag false, though it was reported with
        // true.
        Assert.Equal((kept, false), got[^1]);
        ExceptionLogger.Log(later, true);
        ExceptionLogger.Initialize((e, save) => got.Add((e, save)));
        ExceptionLogger.Initialize(null);
        Assert.Equal((later, true), got[^1]);
    }
}
