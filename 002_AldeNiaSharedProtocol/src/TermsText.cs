/*
 * Serializes the terms as four strings followed by a count-prefixed list of intro and body pairs,
 * and ReadFrom reads them back in exactly WriteTo's order.
 */
using System;
using System.Collections.Generic;

namespace AldeNia.Shared.Protocol;

/// <summary>The version, summary and section texts of the terms the player
/// must accept.</summary>
public class TermsText : IWireMessage
{
    public string Version { get; set; } = string.Empty;
    public string EffectiveDate { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;
    public string RegistrationConsent { get; set; } = string.Empty;

    /// <summary>(intro, body) by section index.</summary>
    public List<(string Intro, string Body)> Sections { get; set; } = new();

    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(Version);
        writer.Write(EffectiveDate);
        writer.Write(Summary);
        writer.Write(RegistrationConsent);
        writer.Write(Sections.Count);
        foreach (var (intro, body) in Sections)
        {
            // A null intro or body is written as an empty string, so the reader gets "" rather
            // than null.
            writer.Write(intro ?? string.Empty);
            writer.Write(body ?? string.Empty);
        }
    }

    public static TermsText ReadFrom(System.IO.BinaryReader reader)
    {
        var msg = new TermsText
        {
            Version = reader.ReadString(),
            EffectiveDate = reader.ReadString(),
            Summary = reader.ReadString(),
            RegistrationConsent = reader.ReadString(),
        };
        // A count of 250 reads only the first 200 pairs and leaves the rest in the stream; a
        // negative count gives zero iterations.
        var count = Math.Min(reader.ReadInt32(), 200); // sanity cap
        for (var i = 0; i < count; i++)
            msg.Sections.Add((reader.ReadString(), reader.ReadString()));
        return msg;
    }
}
