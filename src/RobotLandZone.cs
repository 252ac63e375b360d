/*
 * Fills the inherited LevelList with four Level2 instances numbered 1 to 4 as soon as the zone is
 * constructed.
 */
namespace XboxGameTemplate
{
    class RobotLandZone : Zone
    {
        public RobotLandZone()
        {
            LoadZone();
        }
        public override void LoadZone()
        {
            LevelList.Add(new Level2(1));
            LevelList.Add(new Level2(2));
            LevelList.Add(new Level2(3));
            LevelList.Add(new Level2(4));
        }
    }
}
