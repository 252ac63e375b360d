/*
 * Holds achievement flags and counters for a run. UsedNoPowerups and DidNotDie start true, the
 * other initialised flags start false, and GameTimer starts at ALevel.LevelTime.
 */
namespace XboxGameTemplate
{
    class AchievementBooleans
    {
        public bool IsMoonwalking = false, HasGotAllCoins = false, SurvivedFall = false,
            IsWalkingThroughSchok = false, UsedNoPowerups = true, DidNotDie = true, FinalLevelComplete = false,
            TimeStopWith1Second = false, Has40CoinsWithoutDeath = false, Rode5BubblesWithoutDeath = false,
            HasBeatTheArm = false, HasGotDragonClaw;

        public int MoonwalkTime, NumberofJumps, DeathCount, ShockWalkTime, CoinCountTracker, BubbleCountTracker;

        public double GameTimer = ALevel.LevelTime;
    }
}
