/*
 * Downloads each missing online material on a background task, in list order. Each package is
 * unpacked into the element cache, then deleted, and the element is marked downloaded.
 * ItemProgress relays progress while an item downloads, and a final report follows each item. The
 * completion handler runs after the loop, or from the faulted continuation.
 */
using System.IO;
using System.Threading.Tasks;
using MovieMaker.Bridge.Models;
using MovieMaker.Common.Utls;
using MovieMaker.Models;

namespace MovieMaker.Bll.Services
{
    /// <summary>
    /// Downloads the online materials a project misses, one after the other on a worker thread,
    /// into the element cache (CachePath\ElementsDirectory\&lt;RelativePath&gt;). A package that
    /// fails to unpack ends the queue, which then completes too.
    /// </summary>
    internal static class LostMaterialService
    {
        /// <summary>
        /// Passes the downloader's progress to the entity's handler as the material's ID, not
        /// finished, a total of 100 and the new value.
        /// </summary>
        private class ItemProgress : IDownloadProgress
        {
            private readonly LostOnlineMaterialDownloadEntity _Entity;
            private readonly MaterialModel _Material;
            private int _Progress;

            public ItemProgress(LostOnlineMaterialDownloadEntity entity, MaterialModel material)
            {
                _Entity = entity;
                _Material = material;
            }

            public int DnldProgress
            {
                get { return _Progress; }
                set
                {
                    _Progress = value;
                    _Entity.DownloadEventHandle?.Invoke(_Material.ID, false, 100, value);
                }
            }
        }

        public static void Download(LostOnlineMaterialDownloadEntity entity)
        {
            Task.Run(() =>
            {
                entity.ConfigDownloadCompletionHandle?.Invoke();
                foreach (var material in entity.LostOnlineMaterials)
                {
                    // Cancellation is checked only between items, and returning here skips the
                    // queue completion handler.
                    if (entity.Token.IsCancellationRequested)
                    {
                        return;
                    }
                    var element = material.ElementModel;
                    // Evaluation stops at the first failure. No element, a failed download or a
                    // missing file leaves the item not done, so nothing is unpacked.
                    bool done = element != null
                        && new Helper().HttpDownload(element.DownloadUrl, element.ElemStorePath, new ItemProgress(entity, material))
                        && File.Exists(element.ElemStorePath);
                    if (done)
                    {
                        CompressUtl.DeCompressDirectory(element.ElemStorePath, Path.Combine(PathUtils.CachePath, "ElementsDirectory", element.RelativePath));
                        File.Delete(element.ElemStorePath);
                        element.IsDownloaded = true;
                    }
                    // Final report for the item: 100 when done, otherwise 0.
                    entity.DownloadEventHandle?.Invoke(material.ID, done, 100, done ? 100 : 0);
                }
                entity.DownloadQueueCompletionHandle?.Invoke();
            }).ContinueWith(t => entity.DownloadQueueCompletionHandle?.Invoke(), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
