using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Common.Utls;
using MovieMaker.ElementsManager;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MovieMaker.Models.Model.Templates;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// The movie templates: the bundled ones under Configs\TP\&lt;catalog&gt;\&lt;template&gt;\ (and those generated under the writable configs) and the
    /// downloadable ones of the element configuration, unpacked into the element cache. A
    /// template folder holds project.json (the project model), project.mlt (the engine project),
    /// project.xml (the engine's bin file), bgsound.mp3 and a preview page or video.
    /// </summary>
    public static class TemplateRepository
    {
        public static List<TemplateModel> GetAllTpls(bool isNewConfig, List<ClientCategoryFile> categories)
        {
            var templates = new List<TemplateModel>();
            foreach (var root in new[] { Path.Combine(PathUtils.AppPath, "Configs", "TP"), Path.Combine(PathUtils.ConfigAppPath, "TP") }.Where(Directory.Exists))
            {
                foreach (var catalog in Directory.GetDirectories(root).OrderBy(d => d))
                {
                    foreach (var folder in Directory.GetDirectories(catalog).OrderBy(d => d))
                    {
                        var template = new TemplateModel { Name = Path.GetFileName(folder), TpCatelog = Path.GetFileName(catalog) };
                        Fill(template, folder);
                        if (Directory.Exists(Path.Combine(folder, "Resource")))
                        {
                            // The fillers of empty slots go where the template editor reads them, as a download puts them.
                            FileSystem.CopyFolder(Path.Combine(folder, "Resource"), Path.Combine(PathUtils.TplMaterialCachPath, template.Name));
                        }
                        templates.Add(template);
                    }
                }
            }
            if (isNewConfig && categories != null)
            {
                templates.AddRange(GetTpls(categories));
            }
            return templates;
        }

        /// <summary>The downloadable templates of the given categories (a category may be given more than once).</summary>
        public static List<TemplateModel> GetTpls(List<ClientCategoryFile> categories)
        {
            var titles = categories.GroupBy(c => c.Id).ToDictionary(g => g.Key, g => g.First().Title);
            return ElementsService.GetElements(ResourceTypes.Template, categories)
                .Select(element =>
                {
                    var template = new TemplateModel
                    {
                        Name = element.Title,
                        TpCatelog = titles[element.ParentId],
                        ElementModel = element,
                        IsNewTp = !element.IsOldResource
                    };
                    LoadDnldTpl(template);
                    return template;
                })
                .ToList();
        }

        /// <summary>Reads a downloaded template's files from its folder in the element cache.</summary>
        public static void LoadDnldTpl(TemplateModel template)
        {
            Fill(template, Path.Combine(PathUtils.CachePath, "ElementsDirectory", template.ElementModel.RelativePath));
        }

        private static void Fill(TemplateModel template, string folder)
        {
            template.ProjectFile = Path.Combine(folder, "project.json");
            template.CppProjectFile = Path.Combine(folder, "project.mlt");
            template.BinFile = Path.Combine(folder, "project.xml");
            template.BgMusic = Path.Combine(folder, "bgsound.mp3");
            template.URL = Directory.Exists(folder)
                ? new[] { "*.html", "*.webm", "*.mp4" }.SelectMany(p => Directory.GetFiles(folder, p)).FirstOrDefault()
                : null;
            template.IsDownload = File.Exists(template.ProjectFile);
            // Only a bundled template whose files are missing is disabled; a downloadable one
            // stays enabled, so using it before its download asks for the download.
            template.Enable = template.IsDownload || template.ElementModel != null;
        }
    }
}
