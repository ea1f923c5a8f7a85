using System.Collections.Generic;
using MovieMaker.Models.Model.ResourceUpdateModels;

namespace MovieMaker.Models.Interfaces
{
    /// <summary>
    /// Builds the materials of a list: from a template folder, from downloadable elements or from
    /// element categories.
    /// </summary>
    public interface IMaterialLoader
    {
        IEnumerable<MaterialModel> LoadMultipleMaterial(string path);

        IEnumerable<MaterialModel> LoadMultipleMaterial(List<ClientElementFile> elements);

        IEnumerable<MaterialModel> LoadMultipleMaterial(List<ClientCategoryFile> categories);

        /// <summary>Refreshes one material from the folder its element was unpacked into.</summary>
        void ReLoadSingleMaterial(MaterialModel model, string folder);
    }
}
