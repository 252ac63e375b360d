using Microsoft.Xna.Framework.Graphics;
using TiledLib;
using Xunit;
using static XboxGameTemplate.Tests.GameHost;

namespace XboxGameTemplate.Tests
{
    public class StartTests
    {
        [Fact]
        public void MapsComeThroughTheContentBuildWithTheirLayersAndObjects()
        {
            Start();
            Map map = OnGame(() => GameAssets.LoadMap("1-1"));
            Assert.Equal(40, map.Width);
            Assert.Equal(120, map.Height);
            var gem = Assert.IsType<MapObjectLayer>(map.GetLayer("Gem"));
            Assert.NotEmpty(gem.Objects);
            Assert.Contains(map.Layers, l => l is TileLayer);
        }
    }
}
