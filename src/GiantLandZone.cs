/*
 * Fills the inherited LevelList with four Level1 instances numbered 1 to 4 as soon as the zone is
 * constructed.
 */
namespace XboxGameTemplate
{
    class GiantLandZone : Zone
    {
        public GiantLandZone()
        {
            LoadZone();
        }
        public override void LoadZone()
        {
            LevelList.Add(new Level1(1));
            LevelList.Add(new Level1(2));
            LevelList.Add(new Level1(3));
            LevelList.Add(new Level1(4));
        }
    }
}
