namespace AldeNia.Shared.Simulation;

/// <summary>One asteroid of a map layout; AsteroidLayoutMessage writes and reads these nine fields.</summary>
public class AsteroidSpot
{
    public int Id { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float Size { get; set; }
    public int Kind { get; set; }
    public float FramesPerSecond { get; set; }
    public float FrameOffset { get; set; }
    public float BobPhase { get; set; }
    public bool Big { get; set; }
}
