// Stand-in for the TiledLib library (not served on NuGet): a small working replacement that reads
// the maps the TiledLib.Pipeline importer builds from Tiled .tmx files, and draws their tiles.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TiledLib
{
    public class Layer
    {
        public string Name { get; set; }
    }

    /// <summary>Tile indices, row by row, placed at a tile offset in the map; 0 is no tile.</summary>
    public class TileLayer : Layer
    {
        public int X, Y, Width, Height;
        public int[] Tiles;
    }

    public class MapObject
    {
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>Position and size in pixels.</summary>
        public Rectangle Bounds { get; set; }
    }

    public class MapObjectLayer : Layer
    {
        public List<MapObject> Objects { get; } = new List<MapObject>();
    }

    public class Map
    {
        /// <summary>Size in tiles.</summary>
        public int Width, Height;
        public int TileWidth, TileHeight;
        public List<Layer> Layers { get; } = new List<Layer>();
        public Texture2D TilesetTexture;
        public int FirstGid, TilesetColumns;

        public Layer GetLayer(string name)
        {
            return Layers.FirstOrDefault(l => l.Name == name);
        }

        public Point WorldPointToTileIndex(Vector2 point)
        {
            return new Point((int)(point.X / TileWidth), (int)(point.Y / TileHeight));
        }

        /// <summary>Draws the tiles that lie inside the given area of the world.</summary>
        public void Draw(SpriteBatch spriteBatch, Rectangle worldArea)
        {
            foreach (TileLayer layer in Layers.OfType<TileLayer>())
            {
                for (int i = 0; i < layer.Tiles.Length; i++)
                {
                    int index = layer.Tiles[i] - FirstGid;
                    if (layer.Tiles[i] == 0 || index < 0) continue;
                    var target = new Rectangle((layer.X + i % layer.Width) * TileWidth, (layer.Y + i / layer.Width) * TileHeight, TileWidth, TileHeight);
                    if (!worldArea.Intersects(target)) continue;
                    var source = new Rectangle(index % TilesetColumns * TileWidth, index / TilesetColumns * TileHeight, TileWidth, TileHeight);
                    spriteBatch.Draw(TilesetTexture, target, source, Color.White);
                }
            }
        }
    }

    /// <summary>Reads a map written by TiledLib.Pipeline's MapWriter, in the same order.</summary>
    public class MapReader : ContentTypeReader<Map>
    {
        protected override Map Read(ContentReader input, Map existingInstance)
        {
            var map = new Map
            {
                Width = input.ReadInt32(),
                Height = input.ReadInt32(),
                TileWidth = input.ReadInt32(),
                TileHeight = input.ReadInt32()
            };
            // The tileset image is its own asset, named relative to the map's folder.
            string image = input.ReadString();
            map.FirstGid = input.ReadInt32();
            map.TilesetColumns = input.ReadInt32();
            if (image.Length > 0)
                map.TilesetTexture = input.ContentManager.Load<Texture2D>(Path.Combine(Path.GetDirectoryName(input.AssetName), image).Replace('\\', '/'));
            int layers = input.ReadInt32();
            for (int l = 0; l < layers; l++)
            {
                bool isObjectLayer = input.ReadBoolean();
                string name = input.ReadString();
                if (isObjectLayer)
                {
                    var layer = new MapObjectLayer { Name = name };
                    int count = input.ReadInt32();
                    for (int o = 0; o < count; o++)
                        layer.Objects.Add(new MapObject
                        {
                            Name = input.ReadString(),
                            Type = input.ReadString(),
                            Bounds = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32())
                        });
                    map.Layers.Add(layer);
                }
                else
                {
                    var layer = new TileLayer { Name = name, X = input.ReadInt32(), Y = input.ReadInt32(), Width = input.ReadInt32(), Height = input.ReadInt32() };
                    layer.Tiles = new int[layer.Width * layer.Height];
                    for (int t = 0; t < layer.Tiles.Length; t++) layer.Tiles[t] = input.ReadInt32();
                    map.Layers.Add(layer);
                }
            }
            return map;
        }
    }
}
