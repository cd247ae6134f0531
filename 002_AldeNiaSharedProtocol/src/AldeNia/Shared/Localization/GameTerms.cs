namespace AldeNia.Shared.Localization;

/// <summary>Game names shown to the player: the factions and the ranks 0-11.</summary>
public static class GameTerms
{
    // The wire names the factions "ZEMĚ" and "PIRÁTI"; these are their shown names.
    public static readonly LocText FactionEarth = new("ZEMĚ", "EARTH", "ERDE", "ZIEMIA", "TIERRA", "TERRE", "DÜNYA");
    public static readonly LocText FactionPirates = new("PIRÁTI", "PIRATES", "PIRATEN", "PIRACI", "PIRATAS", "PIRATES", "KORSANLAR");

    private static readonly LocText[] Ranks =
    {
        new("Rekrut", "Recruit", "Rekrut", "Rekrut", "Recluta", "Recrue", "Acemi"),
        new("Kadet", "Cadet", "Kadett", "Kadet", "Cadete", "Cadet", "Kadet"),
        new("Pilot", "Pilot", "Pilot", "Pilot", "Piloto", "Pilote", "Pilot"),
        new("Desátník", "Corporal", "Korporal", "Kapral", "Cabo", "Caporal", "Onbaşı"),
        new("Seržant", "Sergeant", "Feldwebel", "Sierżant", "Sargento", "Sergent", "Çavuş"),
        new("Poručík", "Lieutenant", "Leutnant", "Porucznik", "Teniente", "Lieutenant", "Teğmen"),
        new("Kapitán", "Captain", "Hauptmann", "Kapitan", "Capitán", "Capitaine", "Yüzbaşı"),
        new("Major", "Major", "Major", "Major", "Comandante", "Commandant", "Binbaşı"),
        new("Plukovník", "Colonel", "Oberst", "Pułkownik", "Coronel", "Colonel", "Albay"),
        new("Generál", "General", "General", "Generał", "General", "Général", "General"),
        new("Admirál", "Admiral", "Admiral", "Admirał", "Almirante", "Amiral", "Amiral"),
        new("Velkoadmirál", "Grand Admiral", "Großadmiral", "Wielki admirał", "Gran almirante", "Grand amiral", "Büyük amiral"),
    };

    /// <summary>A rank outside 0-11 is shown as the nearest one.</summary>
    public static LocText RankName(int rank) => Ranks[Math.Clamp(rank, 0, Ranks.Length - 1)];
}
