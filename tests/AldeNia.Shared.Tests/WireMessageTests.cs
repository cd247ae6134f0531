/*
 * Tests the binary serialization of every wire message through the BinaryWriter/BinaryReader pair.
 * WireTypes finds each concrete IWireMessage class by reflection. The round-trip test then fills
 * an instance with distinct values, writes it, reads it back through the type's static ReadFrom,
 * and compares the rewritten bytes. ReadShort and the tests built on it hand-write shorter
 * payloads field by field and check that ReadFrom stops at the end of the data and leaves the
 * missing trailing fields at their defaults. The file also covers crash-log trimming, the
 * classification of authentication error codes, and numeric version comparison.
 */
using System.IO.Pipes;
using System.Reflection;
using AldeNia.Shared.Protocol;

namespace AldeNia.Shared.Tests;

/// <summary>Serialization of the wire messages: full round trips and the older, shorter payloads.</summary>
public class WireMessageTests
{
    /// <summary>
    /// Sorting by name gives the theory a fixed case order. Abstract types and non-classes are left
    /// out because they cannot be instantiated below.
    /// </summary>
    public static TheoryData<Type> WireTypes()
    {
        var data = new TheoryData<Type>();
        foreach (var type in typeof(IWireMessage).Assembly.GetTypes()
                     .Where(t => typeof(IWireMessage).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                     .OrderBy(t => t.Name))
            data.Add(type);
        return data;
    }

    [Theory]
    [MemberData(nameof(WireTypes))]
    public void RoundTripKeepsEveryByte(Type type)
    {
        // Activator.CreateInstance needs a public parameterless constructor on each message class.
        var original = (IWireMessage)Activator.CreateInstance(type)!;
        Populate(original);
        byte[] first = Write(original);

        // The lookup asks for the exact signature: a public static ReadFrom taking one
        // BinaryReader, and the following assert requires it to return the message type itself.
        var readFrom = type.GetMethod("ReadFrom", BindingFlags.Public | BindingFlags.Static, new[] { typeof(BinaryReader) });
        Assert.NotNull(readFrom);
        Assert.Equal(type, readFrom.ReturnType);

        using var stream = new MemoryStream(first);
        var copy = (IWireMessage)readFrom.Invoke(null, new object[] { new BinaryReader(stream) })!;
        // This asserts that ReadFrom consumed every byte and left nothing unread.
        Assert.Equal(stream.Length, stream.Position);
        // Comparing the rewritten bytes, rather than the properties, catches any field that
        // ReadFrom drops or reads into the wrong place, because Populate gave every field a
        // different value.
        Assert.Equal(first, Write(copy));
    }

    /// <summary>
    /// Gives every simple settable property its own non-default value, so swapped or dropped fields show;
    /// nested messages get the same, and empty lists get one such element.
    /// </summary>
    private static void Populate(object target, int depth = 0)
    {
        // The counter n advances once per property, even when that property is not simple, so
        // neighbouring fields get different values. The first property becomes "s2" as a string or
        // 2007 as an int, the second "s3" or 3007.
        int n = 2;
        foreach (var p in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Indexers and properties without a public getter are skipped.
            if (p.GetMethod is not { IsPublic: true } || p.GetIndexParameters().Length > 0) continue;
            bool settable = p.SetMethod is { IsPublic: true };
            var t = p.PropertyType;
            // A read-only simple property still uses up a number but is left unset.
            if (Simple(t, n++) is { } value)
            {
                if (settable) p.SetValue(target, value);
            }
            else if (depth < 3 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                // An existing list is reused. A new list is created only when the property is null
                // and has a setter. Exactly one element is added, and only to an empty list. If
                // Make cannot build the element type, the list stays empty.
                var list = (System.Collections.IList?)p.GetValue(target);
                if (list == null && settable) p.SetValue(target, list = (System.Collections.IList)Activator.CreateInstance(t)!);
                if (list is { Count: 0 } && Make(t.GetGenericArguments()[0], n++, depth + 1) is { } item) list.Add(item);
            }
            else if (depth < 3 && p.GetValue(target) is { } nested && t.Assembly == typeof(IWireMessage).Assembly)
                Populate(nested, depth + 1);
            else if (depth < 3 && settable && Make(t, n, depth + 1) is { } made)
                p.SetValue(target, made);
        }
    }

    /// <summary>
    /// Returns null for any type it does not handle, which sends the caller on to the list and
    /// nested branches. For n=2 the long is 20_000_000_003, beyond the int range, so a long written
    /// as an int would show. The fractions .25 and .125 are exact in binary, so floats survive the
    /// round trip unchanged. Bool is always true and an enum takes the last value Enum.GetValues
    /// returns, both chosen to differ from the default.
    /// </summary>
    private static object? Simple(Type t, int n) =>
        t == typeof(string) ? "s" + n :
        t == typeof(bool) ? true :
        t == typeof(byte) ? (byte)n :
        t == typeof(int) ? n * 1000 + 7 :
        t == typeof(long) ? n * 10_000_000_000L + 3 :
        t == typeof(float) ? n + 0.25f :
        t == typeof(double) ? n + 0.125 :
        t.IsEnum ? Enum.GetValues(t).Cast<object>().Last() :
        null;

    private static object? Make(Type t, int n, int depth)
    {
        if (Simple(t, n) is { } value) return value;
        // Only classes from the protocol assembly with a parameterless constructor are built.
        // Anything else returns null, and the caller skips that property.
        if (t.Assembly != typeof(IWireMessage).Assembly || !t.IsClass || t.GetConstructor(Type.EmptyTypes) == null) return null;
        object made = Activator.CreateInstance(t)!;
        Populate(made, depth);
        return made;
    }

    private static byte[] Write(IWireMessage message)
    {
        using var stream = new MemoryStream();
        // The writer is disposed before ToArray so that its output is flushed. leaveOpen keeps the
        // stream usable after the writer is gone.
        using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, leaveOpen: true))
            message.WriteTo(writer);
        return stream.ToArray();
    }

    /// <summary>
    /// Imitates a sender that writes fewer fields: the action writes the leading fields in
    /// ReadFrom's order. The final assert requires ReadFrom to stop exactly at the end of the data
    /// instead of reading past it.
    /// </summary>
    private static T ReadShort<T>(Action<BinaryWriter> write, Func<BinaryReader, T> read)
    {
        using var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, leaveOpen: true))
            write(writer);
        stream.Position = 0;
        T result = read(new BinaryReader(stream));
        Assert.Equal(stream.Length, stream.Position);
        return result;
    }

    [Fact]
    public void SellItemsPastTheLimitKeepTheirOwnConfirm()
    {
        // With 201 ids, ReadFrom keeps only 200 of them, yet it still consumes the whole payload
        // and reads Confirm from its place after the full list.
        var sale = new SellItems { InventoryItemIds = Enumerable.Range(1, 201).Select(i => (long)i).ToList(), Confirm = false };
        using var stream = new MemoryStream(Write(sale));
        var read = SellItems.ReadFrom(new BinaryReader(stream));
        Assert.Equal((200, false), (read.InventoryItemIds.Count, read.Confirm));
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void EquipmentDataFromANetworkLikeStreamSkipsTheOptionalGroups()
    {
        var sent = new EquipmentData { ActiveConfiguration = 2, PetLevel = 9 };
        sent.Materials.Add(new InventoryItemEntry { Id = 5, Name = "Ore", Quantity = 40 });
        // A pipe stream cannot seek. Sent this way, Materials still arrive, but
        // ActiveConfiguration and PetLevel come back at the values of a new EquipmentData even
        // though they were written.
        using var pipe = new AnonymousPipeServerStream(PipeDirection.Out);
        using var network = new AnonymousPipeClientStream(PipeDirection.In, pipe.ClientSafePipeHandle);
        pipe.Write(Write(sent));
        var read = EquipmentData.ReadFrom(new BinaryReader(network));
        var blank = new EquipmentData();
        Assert.Equal(("Ore", 40, blank.ActiveConfiguration, blank.PetLevel), (read.Materials.Single().Name, read.Materials[0].Quantity, read.ActiveConfiguration, read.PetLevel));
    }

    [Fact]
    public void LauncherAuthRequestWithoutDeviceTermsAndLanguage()
    {
        var m = ReadShort(w =>
        {
            // BinaryWriter length-prefixes strings and writes them as UTF-8, so "ZEMĚ" includes a
            // multi-byte character. Values that are never asserted, such as "pw", the first bool
            // and "dt", only hold their positions.
            w.Write("user"); w.Write("pw"); w.Write(true); w.Write("ZEMĚ"); w.Write("tok");
            w.Write("dt"); w.Write("dv"); w.Write(true); w.Write("linux");
        }, LauncherAuthRequest.ReadFrom);
        Assert.Equal(("user", "ZEMĚ", "tok", "dv", true, "linux"),
            (m.Username, m.Faction, m.SessionToken, m.DiscordVerifier, m.RequestLaunchTicket, m.Os));
        // Trailing fields that were never sent read as empty strings, not null.
        Assert.Equal(("", "", ""), (m.DeviceId, m.AcceptedTerms, m.Language));
    }

    [Fact]
    public void LauncherAuthResultWithoutErrorCode()
    {
        var m = ReadShort(w =>
        {
            w.Write(true); w.Write("err"); w.Write("tok"); w.Write("ticket"); w.Write("Nick"); w.Write(true); w.Write("disc");
        }, LauncherAuthResult.ReadFrom);
        Assert.Equal(("ticket", "Nick", true, "disc", ""), (m.LaunchTicket, m.Nickname, m.DiscordNotLinked, m.DiscordName, m.ErrorCode));
    }

    [Fact]
    public void LauncherStatusRequestWithTokenOnly()
    {
        var m = ReadShort(w => w.Write("tok"), LauncherStatusRequest.ReadFrom);
        Assert.Equal(("tok", "", ""), (m.SessionToken, m.DeviceId, m.Language));
    }

    [Fact]
    public void LauncherStatusResultWithTwoFlagsOnlyHasNoExtras()
    {
        // A payload of just the two flags gives HasExtras false, and no profile is read.
        var m = ReadShort(w => { w.Write(true); w.Write(true); }, LauncherStatusResult.ReadFrom);
        Assert.True(m.MayPlayDuringMaintenance && m.IsAdmin);
        Assert.False(m.HasExtras);
        Assert.False(m.HasProfile);
    }

    [Fact]
    public void LauncherStatusResultProfileEndingAtOnlineCount()
    {
        var m = ReadShort(w =>
        {
            w.Write(false); w.Write(true);
            // After the two flags, the payload carries HasProfile through OnlineCount, and that is
            // enough to make HasExtras true.
            w.Write(true); w.Write("Nick"); w.Write(5); w.Write(12); w.Write("PIRÁTI"); w.Write(900); w.Write(42);
        }, LauncherStatusResult.ReadFrom);
        Assert.True(m.HasExtras);
        Assert.Equal((true, "Nick", 5, 12, "PIRÁTI", 900, 42), (m.HasProfile, m.Nickname, m.Rank, m.Level, m.Faction, m.RegisteredCount, m.OnlineCount));
        Assert.Equal((false, false, ""), (m.AlreadyPlaying, m.Banned, m.BanReason));
    }

    [Fact]
    public void ServerHelloWithVersionOnly()
    {
        var m = ReadShort(w => w.Write("0.9.2"), ServerHello.ReadFrom);
        // Only RequiredVersion is sent. Maintenance and its end time fall back to false and 0.
        Assert.Equal(("0.9.2", "", false, 0L), (m.RequiredVersion, m.ServerName, m.Maintenance, m.MaintenanceEndUnixSeconds));
    }

    [Fact]
    public void AuthRequestEndingAfterSessionToken()
    {
        // This payload ends before ClientBuild. The next test covers a longer cut that stops after
        // Os.
        var m = ReadShort(w => { w.Write("user"); w.Write("pw"); w.Write(true); w.Write("tok"); }, AuthRequest.ReadFrom);
        Assert.Equal(("user", "pw", true, "tok"), (m.Username, m.Password, m.IsRegister, m.SessionToken));
        Assert.Equal((0, "", "", "", ""), (m.ClientBuild, m.ClientVersion, m.Faction, m.LaunchTicket, m.Language));
    }

    [Fact]
    public void AuthRequestEndingAfterOs()
    {
        var m = ReadShort(w =>
        {
            w.Write("u"); w.Write("p"); w.Write(false); w.Write("t");
            w.Write(77); w.Write("1.2"); w.Write("ZEMĚ"); w.Write(3); w.Write("desktop"); w.Write("mac");
        }, AuthRequest.ReadFrom);
        Assert.Equal((77, "1.2", "ZEMĚ", 3, "desktop", "mac"), (m.ClientBuild, m.ClientVersion, m.Faction, m.Capabilities, m.Platform, m.Os));
        Assert.Equal(("", false, ""), (m.DiscordTicket, m.DiscordUnlink, m.Language));
    }

    [Fact]
    public void AuthResultEndingAfterSessionToken()
    {
        // These are the four leading fields of AuthResult. Everything from UpdateRequired onward
        // takes its default.
        var m = ReadShort(w => { w.Write(true); w.Write("msg"); w.Write(17); w.Write("tok"); }, AuthResult.ReadFrom);
        Assert.Equal((true, "msg", 17, "tok"), (m.Success, m.ErrorMessage, m.EntityId, m.SessionToken));
        Assert.Equal((false, "", false, "", ""), (m.UpdateRequired, m.LatestVersion, m.DiscordLinked, m.Language, m.ErrorCode));
    }

    [Fact]
    public void AuthResultEndingAfterDiscordLinked()
    {
        // This cut ends after DiscordLinked, so only Language and ErrorCode are left at their
        // defaults.
        var m = ReadShort(w =>
        {
            w.Write(false); w.Write("msg"); w.Write(1); w.Write("tok");
            w.Write(true); w.Write("1.0"); w.Write(true); w.Write("disc"); w.Write(true);
        }, AuthResult.ReadFrom);
        Assert.Equal((true, "1.0", true, "disc", true), (m.UpdateRequired, m.LatestVersion, m.DiscordNotLinked, m.DiscordName, m.DiscordLinked));
        Assert.Equal(("", ""), (m.Language, m.ErrorCode));
    }

    /// <summary>
    /// Fit turns a null log into an empty string and leaves short logs unchanged.
    /// </summary>
    [Theory]
    [InlineData(null, "")]
    [InlineData("short log", "short log")]
    public void CrashLogFitKeepsShortLogs(string? log, string expected) => Assert.Equal(expected, GameCrashReport.Fit(log));

    [Fact]
    public void CrashLogFitKeepsTailWithinByteLimit()
    {
        // 3 UTF-8 bytes a char: the char cap alone leaves 1.2 MB, so the byte loop must trim further.
        string log = "HEAD" + new string('€', 500_000) + "STACK";
        string fitted = GameCrashReport.Fit(log);
        Assert.EndsWith("STACK", fitted);
        // The result must be a suffix of the input, so Fit keeps the end of the log, where the
        // stack trace is. The InRange check also requires that no more than half the byte limit is
        // trimmed away.
        Assert.EndsWith(fitted, log);
        Assert.True(fitted.Length <= GameCrashReport.MaxLogChars);
        Assert.InRange(System.Text.Encoding.UTF8.GetByteCount(fitted), GameCrashReport.MaxLogBytes / 2, GameCrashReport.MaxLogBytes);
    }

    /// <summary>
    /// Only TokenExpired, Banned and AccountDeleted count as definitive rejections. RateLimited,
    /// Maintenance and null do not.
    /// </summary>
    [Theory]
    [InlineData(AuthErrorCodes.TokenExpired, true)]
    [InlineData(AuthErrorCodes.Banned, true)]
    [InlineData(AuthErrorCodes.AccountDeleted, true)]
    [InlineData(AuthErrorCodes.RateLimited, false)]
    [InlineData(AuthErrorCodes.Maintenance, false)]
    [InlineData(null, false)]
    public void DefinitiveRejections(string? code, bool expected) => Assert.Equal(expected, AuthErrorCodes.IsDefinitiveRejection(code));

    /// <summary>
    /// Each part is compared as a number: 2 &lt; 10 makes "0.9.2" older than "0.9.10", even though
    /// a string comparison would say otherwise. "0.9" counts as older than "0.9.1", and an empty
    /// requirement never marks a version as outdated.
    /// </summary>
    [Theory]
    [InlineData("0.9.2", "0.9.10", true)]
    [InlineData("0.9", "0.9.1", true)]
    [InlineData("0.9.10", "0.9.10", false)]
    [InlineData("0.10.0", "0.9.10", false)]
    [InlineData("0.9.2", "", false)]
    public void VersionGateComparesNumerically(string version, string required, bool outdated)
        => Assert.Equal(outdated, VersionGate.IsOutdated(version, required));
}
