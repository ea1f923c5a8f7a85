using System.Collections.Generic;
using MovieMaker.Models;

namespace MovieMaker.Bll.Interfaces
{
    /// <summary>
    /// The user's "My Album": the media they imported, kept across runs.
    /// </summary>
    public interface IMediaService
    {
        List<MaterialModel> LoadData();

        void SaveData(List<MaterialModel> materials);

        void Clear();
    }
}
