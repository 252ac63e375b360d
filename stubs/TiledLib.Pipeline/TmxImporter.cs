// Stand-in for TiledLib's content pipeline extension: reads Tiled .tmx maps (orthogonal, CSV tile
// data, object groups, one tileset image) and writes them for TiledLib.MapReader.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace TiledLib.Pipeline
{
    /// <summary>
    /// Reads a Tiled map's XML into MapContent, taking only the first tileset element and only when
    /// it has an image, then tile layers and object groups in file order; MapWriter writes those
    /// values in the order MapReader reads them back and names that reader and the Map type for the
    /// runtime.
    /// </summary>
    public class MapObjectContent
    {
        public string Name, Type;
        public int X, Y, Width, Height;
    }

    public class LayerContent
    {
        public string Name;
        public bool IsObjectLayer;
        public int X, Y, Width, Height;
        public int[] Tiles = new int[0];
        public List<MapObjectContent> Objects = new List<MapObjectContent>();
    }

    public class MapContent
    {
        public int Width, Height, TileWidth, TileHeight, FirstGid = 1, TilesetColumns = 1;
        /// <summary>The tileset image's asset name, relative to the map's folder; empty for none.</summary>
        public string TilesetImage = "";
        public List<LayerContent> Layers = new List<LayerContent>();
    }

    [ContentImporter(".tmx", DisplayName = "TMX Importer - TiledLib", DefaultProcessor = "PassThroughProcessor")]
    public class TmxImporter : ContentImporter<MapContent>
    {
        static int Int(XElement e, string name, int fallback = 0)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? fallback : (int)double.Parse(a.Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override MapContent Import(string filename, ContentImporterContext context)
        {
            XElement map = XDocument.Load(filename).Root;
            var content = new MapContent
            {
                Width = Int(map, "width"),
                Height = Int(map, "height"),
                TileWidth = Int(map, "tilewidth"),
                TileHeight = Int(map, "tileheight")
            };
            XElement tileset = map.Element("tileset");
            XElement image = tileset?.Element("image");
            if (image != null)
            {
                content.FirstGid = Int(tileset, "firstgid", 1);
                content.TilesetColumns = Int(tileset, "columns", Int(image, "width") / content.TileWidth);
                string source = image.Attribute("source").Value;
                content.TilesetImage = Path.ChangeExtension(source, null).Replace('\\', '/');
                context.AddDependency(Path.Combine(Path.GetDirectoryName(filename), source));
            }
            foreach (XElement e in map.Elements())
            {
                if (e.Name == "layer")
                {
                    var layer = new LayerContent { Name = (string)e.Attribute("name"), X = Int(e, "x"), Y = Int(e, "y"), Width = Int(e, "width"), Height = Int(e, "height") };
                    XElement data = e.Element("data");
                    // Any other tile data encoding stops the build here, unlike TiledLib's own
                    // importer, which also reads base64 data.
                    if ((string)data.Attribute("encoding") != "csv")
                        throw new InvalidContentException("Only CSV tile data is read: layer " + layer.Name);
                    layer.Tiles = data.Value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Select(s => (int)(uint.Parse(s) & 0x1FFFFFFF)).ToArray();
                    if (layer.Tiles.Length != layer.Width * layer.Height)
                        throw new InvalidContentException("Layer " + layer.Name + " holds " + layer.Tiles.Length + " tiles, not " + layer.Width * layer.Height);
                    content.Layers.Add(layer);
                }
                else if (e.Name == "objectgroup")
                {
                    var layer = new LayerContent { Name = (string)e.Attribute("name"), IsObjectLayer = true };
                    foreach (XElement o in e.Elements("object"))
                        layer.Objects.Add(new MapObjectContent
                        {
                            Name = (string)o.Attribute("name") ?? "",
                            Type = (string)o.Attribute("type") ?? (string)o.Attribute("class") ?? "",
                            X = Int(o, "x"),
                            Y = Int(o, "y"),
                            Width = Int(o, "width"),
                            Height = Int(o, "height")
                        });
                    content.Layers.Add(layer);
                }
            }
            return content;
        }
    }

    [ContentTypeWriter]
    public class MapWriter : ContentTypeWriter<MapContent>
    {
        protected override void Write(ContentWriter output, MapContent map)
        {
            output.Write(map.Width);
            output.Write(map.Height);
            output.Write(map.TileWidth);
            output.Write(map.TileHeight);
            output.Write(map.TilesetImage);
            output.Write(map.FirstGid);
            output.Write(map.TilesetColumns);
            output.Write(map.Layers.Count);
            foreach (LayerContent layer in map.Layers)
            {
                output.Write(layer.IsObjectLayer);
                output.Write(layer.Name ?? "");
                if (layer.IsObjectLayer)
                {
                    output.Write(layer.Objects.Count);
                    foreach (MapObjectContent o in layer.Objects)
                    {
                        output.Write(o.Name);
                        output.Write(o.Type);
                        output.Write(o.X);
                        output.Write(o.Y);
                        output.Write(o.Width);
                        output.Write(o.Height);
                    }
                }
                else
                {
                    output.Write(layer.X);
                    output.Write(layer.Y);
                    output.Write(layer.Width);
                    output.Write(layer.Height);
                    foreach (int tile in layer.Tiles) output.Write(tile);
                }
            }
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "TiledLib.Map, TiledLib";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "TiledLib.MapReader, TiledLib";
        }
    }
}
