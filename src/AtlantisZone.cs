/*
 * Fills the inherited LevelList with four Level3 instances numbered 1 to 4 as soon as the zone is
 * constructed.
 */
namespace XboxGameTemplate
{
    class AtlantisZone : Zone
    {
        public AtlantisZone()
        {
            LoadZone();
        }
        public override void LoadZone()
        {
            LevelList.Add(new Level3(1));
            LevelList.Add(new Level3(2));
            LevelList.Add(new Level3(3));
            LevelList.Add(new Level3(4));
        }
    }
}
