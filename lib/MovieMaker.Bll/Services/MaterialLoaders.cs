using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Common.Utls;
using MovieMaker.ElementsManager;
using MovieMaker.Models;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model.ResourceUpdateModels;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Reads materials from a folder laid out as &lt;dir&gt;\&lt;category&gt;\&lt;material&gt;\: each material
    /// folder holds its preview video (*.webm/*.mp4), its thumbnail (*.png/*.jpg) and, for
    /// effects, effect.json with the filter's properties (its "name" entry is the engine filter).
    /// Downloadable elements become materials of their element; a downloaded one is read from
    /// its folder in the element cache.
    /// </summary>
    public abstract class MaterialLoaderBase : IMaterialLoader
    {
        public const string EffectFile = "effect.json";

        protected abstract MaterialType Type { get; }

        public virtual IEnumerable<MaterialModel> LoadMultipleMaterial(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return Enumerable.Empty<MaterialModel>();
            }
            return Directory.GetDirectories(dir).OrderBy(d => d)
                .SelectMany(category => Directory.GetDirectories(category).OrderBy(d => d)
                    .Select(folder => LoadSingleMaterial(folder, Path.GetFileName(category))))
                .ToList();
        }

        /// <summary>The kind of downloadable element this loader reads; null when it reads none.</summary>
        protected virtual ResourceTypes? Resource
        {
            get { return null; }
        }

        /// <summary>The elements of the given categories, as materials.</summary>
        public IEnumerable<MaterialModel> LoadMultipleMaterial(List<ClientCategoryFile> categories)
        {
            if (Resource == null)
            {
                return Enumerable.Empty<MaterialModel>();
            }
            return LoadMultipleMaterial(ElementsService.GetElements(Resource.Value, categories).Cast<ClientElementFile>().ToList());
        }

        /// <summary>
        /// Materials of the elements, grouped by their categories' titles. An element already
        /// downloaded is read from its folder in the element cache.
        /// </summary>
        public IEnumerable<MaterialModel> LoadMultipleMaterial(List<ClientElementFile> elements)
        {
            var titles = Resource == null
                ? new Dictionary<string, string>()
                : ElementsService.GetElementsByRscType(Resource.Value).ToDictionary(c => c.Id, c => c.Title);
            var materials = new List<MaterialModel>();
            int index = 0;
            foreach (var element in elements)
            {
                string category;
                var model = new MaterialModel
                {
                    ID = element.Id,
                    DisplayName = element.Title,
                    Category = titles.TryGetValue(element.ParentId, out category) ? category : element.Title,
                    _Type = Type,
                    ElementModel = element,
                    SortIndex = index++
                };
                string folder = Path.Combine(PathUtils.CachePath, "ElementsDirectory", element.RelativePath);
                if (element.IsDownloaded && Directory.Exists(folder))
                {
                    ReLoadSingleMaterial(model, folder);
                }
                materials.Add(model);
            }
            return materials;
        }

        /// <summary>
        /// One material from its folder; the category names its group.
        /// </summary>
        public MaterialModel LoadSingleMaterial(string folder, string category)
        {
            var model = new MaterialModel
            {
                ID = Path.GetFileName(folder),
                DisplayName = Path.GetFileName(folder),
                Category = category ?? Path.GetFileName(Path.GetDirectoryName(folder)),
                _Type = Type
            };
            ReLoadSingleMaterial(model, folder);
            return model;
        }

        /// <summary>
        /// Fills the model's files from the material folder (an element just unpacked).
        /// </summary>
        public virtual void ReLoadSingleMaterial(MaterialModel model, string folder)
        {
            model.PreviewPath = FirstFile(folder, "*.webm", "*.mp4");
            model.ThumImagePath = FirstFile(folder, "*.png", "*.jpg");
            string effectFile = Path.Combine(folder, EffectFile);
            if (File.Exists(effectFile))
            {
                model.EffectJson = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(effectFile));
                string name;
                model.EffectName = model.EffectJson.TryGetValue("name", out name) ? name : model.DisplayName;
            }
            model.IsDownload = true;
        }

        private static string FirstFile(string folder, params string[] patterns)
        {
            return patterns.SelectMany(p => Directory.GetFiles(folder, p)).OrderBy(f => f).FirstOrDefault();
        }
    }

    public class EffectLoader : MaterialLoaderBase
    {
        protected override ResourceTypes? Resource
        {
            get { return ResourceTypes.Effect; }
        }

        protected override MaterialType Type
        {
            get { return MaterialType.Filters; }
        }
    }

    public class PanAndZoomLoader : MaterialLoaderBase
    {
        protected override ResourceTypes? Resource
        {
            get { return ResourceTypes.PanAndZoom; }
        }

        protected override MaterialType Type
        {
            get { return MaterialType.PanAndZoom; }
        }
    }

    public class AnimationLoader : MaterialLoaderBase
    {
        protected override MaterialType Type
        {
            get { return MaterialType.AnimatedText; }
        }
    }

    public class TextLoader : MaterialLoaderBase
    {
        protected override MaterialType Type
        {
            get { return MaterialType.Text; }
        }
    }

    /// <summary>
    /// Music: every audio file of the folder is one piece, in name order, in the Music category,
    /// with its length in frames as an imported piece has it.
    /// </summary>
    public class MusicLoader : MaterialLoaderBase
    {
        protected override ResourceTypes? Resource
        {
            get { return ResourceTypes.Music; }
        }

        protected override MaterialType Type
        {
            get { return MaterialType.Video; }
        }

        /// <summary>
        /// A downloaded piece: the first audio file of its folder is what plays and is added.
        /// </summary>
        public override void ReLoadSingleMaterial(MaterialModel model, string folder)
        {
            base.ReLoadSingleMaterial(model, folder);
            string file = AudioFiles(folder).FirstOrDefault();
            if (file != null)
            {
                model.FileName = Path.GetFileName(file);
                model.SourceFileAddress = file;
                model.PreviewPath = file;
                model.FpsLength = Length(file);
            }
        }

        /// <summary>The piece's length in frames, 0 when it cannot be read.</summary>
        private static int Length(string file)
        {
            return FileOpration.GetVideoProperties(file, null, 0)?.Video.Length ?? 0;
        }

        private static IEnumerable<string> AudioFiles(string dir)
        {
            return Directory.GetFiles(dir).Where(f => FileOpration.AudioTypeList.Contains(Path.GetExtension(f))).OrderBy(f => f);
        }

        public override IEnumerable<MaterialModel> LoadMultipleMaterial(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return Enumerable.Empty<MaterialModel>();
            }
            return AudioFiles(dir)
                .Select((file, index) => new MaterialModel
                {
                    ID = Path.GetFileNameWithoutExtension(file),
                    DisplayName = Path.GetFileNameWithoutExtension(file),
                    FileName = Path.GetFileName(file),
                    SourceFileAddress = file,
                    PreviewPath = file,
                    FpsLength = Length(file),
                    Category = MediaType.Music,
                    _Type = Type,
                    IsDownload = true,
                    SortIndex = index
                })
                .ToList();
        }
    }
}
