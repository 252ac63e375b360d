/*
 * Fills the inherited LevelList with four Level4 instances numbered 1 to 4 as soon as the zone is
 * constructed.
 */
namespace XboxGameTemplate
{
    class DragonLandZone : Zone
    {
        public DragonLandZone()
        {
            LoadZone();
        }
        public override void LoadZone()
        {
            LevelList.Add(new Level4(1));
            LevelList.Add(new Level4(2));
            LevelList.Add(new Level4(3));
            LevelList.Add(new Level4(4));
        }
    }
}
