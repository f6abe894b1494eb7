/// <summary>
/// Tuning numbers that the game's scripts use.
/// </summary>
public static class GameParams
{
    /// <summary>
    /// Impact damage per unit of relative speed times the other body's mass (1000 kg = 1).
    /// </summary>
    public const float impactMultiplier = 1.0f;

    /// <summary>
    /// Damage of an exploding barrel.
    /// </summary>
    public const int barrelDamage = 50;

    /// <summary>
    /// Damage of each second spent in an acid pool.
    /// </summary>
    public const int acidPoolDamage = 20;

    /// <summary>
    /// Coins to skip a mission, by its difficulty (0-2).
    /// </summary>
    public static readonly int[] coinsForSkippingMissions = { 50, 100, 200 };

    /// <summary>
    /// Missions: seconds from all three done to three new ones; seconds a mission text takes to
    /// scroll across once.
    /// </summary>
    public const float missionRegenerationTime = 3600.0f;
    public const float missionTextScrollTime = 3.0f;

    /// <summary>
    /// Free gift: coins, queued each time this many seconds have passed since the last gift.
    /// </summary>
    public const int giftCoins = 100;
    public const float giftInterval = 14400.0f;

    /// <summary>
    /// Runs in one session that unlock "Doubles".
    /// </summary>
    public const int runsForDoublesUnlock = 2;

    /// <summary>
    /// The run: score per star; below this speed the car counts as blocked; nitro's top speed
    /// multiplier; a barrel's push on the player's car; seconds a one-shot effect lives.
    /// </summary>
    public const int scorePerStar = 100;
    public const float carBlockedSpeed = 1.0f;
    public const float nitroSpeedMultiplier = 1.5f;
    public const float barrelForce = 7500.0f;
    public const float particleLifetime = 3.0f;

    /// <summary>
    /// Busted: the car slower than bustedSpeed with an enemy nearer than bustedDistance for
    /// bustedTime seconds.
    /// </summary>
    public const float bustedSpeed = 5.0f;
    public const float bustedDistance = 15.0f;
    public const float bustedTime = 3.0f;
}
