using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Common.Utls;

namespace MovieMaker.Bll.Services.ElementManager
{
    /// <summary>
    /// The colour look-up tables (.cube files) the property panel offers: the shipped ones under
    /// Configs\LUT and the downloaded ones in the element cache, by display name.
    /// </summary>
    public static class CubeLUTFilesService
    {
        public static Dictionary<string, string> GetCache()
        {
            var luts = new Dictionary<string, string>();
            foreach (var folder in new[] { Path.Combine(PathUtils.AppPath, "Configs", "LUT"), Path.Combine(PathUtils.CachePath, "ElementsDirectory", "LUT") })
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (var file in Directory.GetFiles(folder, "*.cube", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    luts[Path.GetFileNameWithoutExtension(file)] = file;
                }
            }
            return luts;
        }
    }
}
