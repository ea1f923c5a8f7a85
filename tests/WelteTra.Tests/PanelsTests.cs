/*
 * These tests drive the panel view models against the bundled material under the app folder's
 * Configs\Templates. They also cover the file-import helper, online-element download, the media
 * album and the lost-resources download queue. Fixtures such as temp files, a ResourceServer
 * folder beside the test assembly and saved album data are created per test and removed or
 * restored in finally blocks. ElementDownloadsFromTheResourceFolder runs its body in a fresh
 * application domain through InOwnDomain, which reads failures back as domain data. WaitFor polls
 * a condition for up to 20 seconds, and PropertyEditorTests and TemplateExportTests reuse both
 * WaitFor and InOwnDomain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Log4Net;
using MovieMaker.Common.Utls;
using MovieMaker.ElementsManager;
using MovieMaker.Models;
using MovieMaker.Models.CustomerListBoxModel;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ResourceUpdateModels;
using MVVMLight.Messaging;
using WelteTra.Modules;
using WelteTra.Modules.AnimationModule.ViewModels;
using WelteTra.Modules.EffectModule.ViewModels;
using WelteTra.Modules.MediaModule.ViewModels;
using WelteTra.Modules.PanAndZoomModule.ViewModels;
using WelteTra.Modules.TransitionModule.ViewModels;
using Xunit;

namespace WelteTra.Tests
{
    public class PanelsTests
    {
        /// <summary>
        /// The bundled material: the animation and media panels load it through LoadData; the
        /// effect, transition and pan-zoom panels (whose LoadData runs on the WPF dispatcher) through
        /// their loaders from the folders LoadData reads.
        /// </summary>
        [Fact]
        public void ShippedMaterialLoadsIntoEachPanel()
        {
            var animations = new AnimationMainWindowVM();
            animations.LoadData();
            // LoadData builds an "All" category ahead of "Basic", and CurrentSelected is expected
            // to hold both bundled animations.
            Assert.Equal(new[] { "All", "Basic" }, animations.Categories.Select(c => c.CategoryName));
            Assert.Equal(2, animations.CurrentSelected.ItemsInfo.Count);

            var media = new MediaMainWindowVM(SolreVioLoger.Instance);
            media.LoadData();
            // Items flagged IsImport are skipped, so the import tile does not count toward the two
            // bundled music items.
            var music = media.Categories.Single(c => c.CategoryName == "Music").ItemsInfo.Where(i => !i.IsImport).ToList();
            Assert.Equal(2, music.Count);

            // Each tuple pairs a panel's view model with its template folder name and the
            // EffectName its loader should list first.
            var panels = new (ModulesBase Vm, string Folder, string First)[]
            {
                (new EffectMainWindowVM(), "EffectNew", "boxblur"),
                (new TranMainWindowVM(), "Transition", "luma"),
                (new PanAndZoomVM(), "PanAndZoom", "affine")
            };
            foreach (var panel in panels)
            {
                // The loader is called directly with AppPath\Configs\Templates\<Folder>, which
                // avoids needing a dispatcher.
                var items = panel.Vm.loader.LoadMultipleMaterial(Path.Combine(PathUtils.AppPath, @"Configs\Templates\" + panel.Folder)).ToList();
                Assert.Equal(2, items.Count);
                // Every item must sit in "Basic", and its thumbnail and preview files must exist
                // on disk.
                Assert.All(items, m => Assert.True(m.Category == "Basic" && File.Exists(m.ThumImagePath) && File.Exists(m.PreviewPath)));
                Assert.Equal(panel.First, items[0].EffectName);
            }
        }

        /// <summary>
        /// Import: a readable picture becomes a material; a broken picture or video gives none, so the import
        /// lists it among the files it could not take.
        /// </summary>
        [Fact]
        public void ImportTakesReadableFilesAndLeavesBrokenOnes()
        {
            // A random folder under the temp path keeps runs apart; ThumbManager below is pointed
            // at it.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string good = Path.Combine(dir, "good.png"), broken = Path.Combine(dir, "broken.png");
            // The Blur template's thumbnail serves as a known readable picture; the assertion
            // below expects it to come back as 1 by 1 pixels.
            File.Copy(Path.Combine(PathUtils.AppPath, @"Configs\Templates\EffectNew\Basic\Blur\thumb.png"), good);
            File.WriteAllText(broken, "not a picture");
            var thumbs = new ThumbManager(SolreVioLoger.Instance, dir);

            var model = FileOpration.GetModelByFileImport(good, thumbs, 0);
            // Comparing tuples checks category, size and download flag in one assertion.
            Assert.Equal((MediaType.Pictures, 1, 1, true), (model.Category, model.Width, model.Height, model.IsDownload));
            Assert.Null(FileOpration.GetModelByFileImport(broken, thumbs, 0));
            // The assignment inside the call updates broken, so the next import sees the same
            // unreadable bytes under a .mp4 name and takes the video path.
            File.Move(broken, broken = Path.ChangeExtension(broken, ".mp4"));
            Assert.Null(FileOpration.GetModelByFileImport(broken, thumbs, 0));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// An online element: the resource server's folder (filled here) publishes it when the
        /// resource task starts; the panel downloads and unpacks it, and it then lists as
        /// downloaded. Runs in its own application domain, as the published configuration stays
        /// for the life of one.
        /// </summary>
        [Fact]
        public void ElementDownloadsFromTheResourceFolder()
        {
            InOwnDomain(DownloadElement);
        }

        /// <summary>Runs the job in an application domain of its own; the job records a failure as its "failure" data.</summary>
        internal static void InOwnDomain(CrossAppDomainDelegate job)
        {
            // The new domain reuses the current setup information, so it resolves the same base
            // directory and assemblies.
            var domain = AppDomain.CreateDomain("own", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(job);
                // The job catches its own exceptions and stores their text, so null here means it
                // passed, and a failure prints the stored stack trace.
                Assert.Null(domain.GetData("failure"));
            }
            finally
            {
                // Unloading discards all static state the job built, including the published
                // element configuration.
                AppDomain.Unload(domain);
            }
        }

        private static void DownloadElement()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResourceServer");
            // Dots are removed so the id is a plain token, usable both as the element id and as a
            // folder name.
            string id = Path.GetRandomFileName().Replace(".", "");
            // This is the folder the download is expected to unpack into; it matches the element's
            // RelativePath "Effect/<id>" under the cache.
            string unpacked = Path.Combine(PathUtils.CachePath, "ElementsDirectory", "Effect", id);
            try
            {
                Directory.CreateDirectory(folder);
                // The package holds a thumbnail and an effect.json naming the effect "glow", which
                // is checked after unpacking.
                using (var zip = ZipFile.Open(Path.Combine(folder, "glow.zip"), ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(Path.Combine(PathUtils.AppPath, @"Configs\Templates\EffectNew\Basic\Blur\thumb.png"), "thumb.png");
                    using (var writer = new StreamWriter(zip.CreateEntry("effect.json").Open()))
                    {
                        writer.Write("{\"name\":\"glow\",\"blur\":\"0.5\"}");
                    }
                }
                // The config publishes one Effect category "c1" titled "Light" with one element
                // whose DownloadUrl is the package name relative to this folder.
                File.WriteAllText(Path.Combine(folder, "ElementsConfig.json"), "{\"Effect\":{\"Categories\":[{\"Id\":\"c1\",\"Title\":\"Light\"}],"
                    + "\"Elements\":[{\"Id\":\"" + id + "\",\"ParentId\":\"c1\",\"Title\":\"Glow\",\"DownloadUrl\":\"glow.zip\",\"RelativePath\":\"Effect/" + id + "\"}]}}");

                ApiClient.InitSystemResource();
                // InitSystemResource works in the background, so the test waits until the new
                // config is prepared before querying elements.
                WaitFor(() => ElementsService.IsNewConfigPrepared);
                var vm = new EffectMainWindowVM();
                // Single asserts that the published element is the only online effect.
                var proxy = new MaterialModelProxy(vm.loader.LoadMultipleMaterial(ElementsService.GetElementsByRscType(ResourceTypes.Effect)).Single());
                Assert.Equal(("Light", false), (proxy.CategoryName, proxy.IsDownload));

                vm.DoDownload(proxy);
                // Downloading is asynchronous; IsDownloading returning to false marks its end,
                // whether it succeeded or failed.
                WaitFor(() => !proxy.IsDownloading);

                Assert.True(proxy.IsDownload);
                Assert.Equal("glow", proxy.RealData.EffectName);
                Assert.True(File.Exists(Path.Combine(unpacked, "thumb.png")));
                // Reloading from the element list checks that the downloaded state and the
                // unpacked thumbnail path persist beyond the proxy.
                var listed = vm.loader.LoadMultipleMaterial(ElementsService.GetElementsByRscType(ResourceTypes.Effect)).Single();
                Assert.True(listed.IsDownload && listed.ThumImagePath == Path.Combine(unpacked, "thumb.png"));
            }
            catch (Exception e)
            {
                // Only the string form is stored so the data can cross the domain boundary.
                AppDomain.CurrentDomain.SetData("failure", e.ToString());
            }
            finally
            {
                Directory.Delete(folder, true);
                if (Directory.Exists(unpacked))
                {
                    Directory.Delete(unpacked, true);
                }
                // Removing the written element config keeps it from carrying into later runs.
                File.Delete(ElementsService.ConfigPath);
            }
        }

        /// <summary>
        /// Download All in the media panel's music takes the online pieces, not the import tile,
        /// which stands for files on this machine, nor an item without element data.
        /// </summary>
        [Fact]
        public void DownloadAllLeavesTheImportTile()
        {
            var media = new MediaMainWindowVM(SolreVioLoger.Instance);
            media.LoadData();
            media.CurrentSelected = media.Categories.Single(c => c.CategoryName == "Music");
            // The first Music item is the import tile.
            var tile = (MaterialModelProxy)media.CurrentSelected.ItemsInfo[0];
            // This item has no ElementModel, so there is nothing to download.
            var plain = new MaterialModelProxy(new MaterialModel { ID = "plain" });
            media.CurrentSelected.ItemsInfo.Add(plain);
            // DownloadUrl is a file URI to a random path that does not exist, so the download
            // starts and then fails.
            var online = new MaterialModelProxy(new MaterialModel { ID = "tune", ElementModel = new ClientElementFile
            {
                DownloadUrl = new Uri(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).AbsoluteUri,
                ElemStorePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())
            } });
            media.CurrentSelected.ItemsInfo.Add(online);
            // A concurrent queue is used because IsDownloading may change on download threads.
            var changed = new ConcurrentQueue<MaterialModelProxy>();
            foreach (var proxy in new[] { tile, plain, online })
            {
                proxy.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(MaterialModelProxy.IsDownloading)) changed.Enqueue(proxy); };
            }

            media.CmdDownloadAll.Execute(null);
            // The online piece's download starts after the tile's would, and ends (its file is missing).
            WaitFor(() => changed.Count(p => p == online) == 2);
            Assert.DoesNotContain(tile, changed);
            Assert.DoesNotContain(plain, changed);
        }

        /// <summary>Reset window layout: a picture of the saved album is listed once in the album and once in Pictures.</summary>
        [Fact]
        public void ResetLayoutListsASavedPictureOnce()
        {
            string picture = Path.Combine(PathUtils.AppPath, @"Configs\Templates\EffectNew\Basic\Blur\thumb.png");
            var album = new MediaService();
            // The existing album is kept so it can be written back after the test.
            var kept = album.LoadData();
            album.SaveData(new List<MaterialModel> { new MaterialModel { ID = "saved", Category = MediaType.Pictures, SourceFileAddress = picture } });
            var media = new MediaMainWindowVM(SolreVioLoger.Instance);
            try
            {
                media.LoadData();
                // The reset-layout message carries an empty string as its payload.
                Messenger.Default.Send(string.Empty, MessageTokenType.MenuResetWindowLayout_Token);

                Assert.Single(media.Categories.Single(c => c.CategoryName == MediaType.My_Album).ItemsInfo, i => i.ID == "saved");
                Assert.Single(media.Categories.Single(c => c.CategoryName == MediaType.Pictures).ItemsInfo, i => i.ID == "saved");
            }
            finally
            {
                // Unregistering stops this view model from reacting to messages sent by later
                // tests.
                Messenger.Default.Unregister(media);
                album.Clear();
                if (kept != null)
                {
                    // When no album existed before, clearing it is enough.
                    album.SaveData(kept);
                }
            }
        }

        /// <summary>The resources check: a package that cannot be unpacked still ends the queue, so the window closes.</summary>
        [Fact]
        public void LostResourcesCompleteAfterABrokenPackage()
        {
            string package = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(package, "not a zip");
            // The source file holds plain text, so unpacking the stored ".zip" must fail.
            var element = new ClientElementFile { DownloadUrl = new Uri(package).AbsoluteUri, ElemStorePath = package + ".zip", RelativePath = "Effect/" + Path.GetFileName(package) };
            var completed = new ManualResetEventSlim();

            // Only the completion callback matters; it sets the event that the wait below checks.
            ApiClient.DownloadLostOnlineResources(new List<MaterialModel> { new MaterialModel { ID = "lost", ElementModel = element } }, () => { }, (id, done, size, progress) => { }, completed.Set);

            Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
            File.Delete(package);
            File.Delete(element.ElemStorePath);
        }

        internal static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // The condition is checked every 20 ms until it holds or 20 seconds pass.
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(20);
            }
            // The condition is evaluated once more, so one that becomes true at the deadline still
            // passes; otherwise the test fails here.
            Assert.True(condition());
        }
    }
}
