using System;
using System.IO;
using GalaSoft.MvvmLight;
using MovieMaker.Common.Utls;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;

namespace MovieMaker.Models.Model.Templates
{
    /// <summary>
    /// A slot of the template editor: the template's content for it (TpContentInfo), the clip it
    /// holds now (ContentInfo) and the picture it shows.
    /// </summary>
    public class ClipViewModel : ObservableObject, IDisposable
    {
        /// <summary>Folder of a 3D slot's text backgrounds, under the folder of its html page.</summary>
        private const string TextBgFolder = @"3dphotoalbum\pic";

        private bool _Checked;
        private string _PreviewPath;
        private bool _IsUserImport;
        private bool _CanTrim;

        public ClipViewModel(ClipNode node)
        {
            BoxModel = node;
            _PreviewPath = node.NullFile;
        }

        /// <summary>Raised when Checked changes, by the clip checked and by the one unchecked.</summary>
        public event Action<ClipViewModel> CheckedChanged;

        /// <summary>Raised after the slot's text background was cut again: (slot, background file).</summary>
        public event Action<ClipViewModel, string> AfterHandler;

        /// <summary>(dragged slot, this slot, whether the two may exchange media).</summary>
        public event Action<ClipViewModel, ClipViewModel, bool> DropCompleted;

        public ClipNode BoxModel { get; }

        public string ID
        {
            get { return BoxModel.ID; }
        }

        public string NullFile
        {
            get { return BoxModel.NullFile; }
        }

        public bool CanReplace
        {
            get { return BoxModel.CanReplace; }
        }

        public ContentBase TpContentInfo { get; set; }

        public AddClipContent ContentInfo { get; set; }

        /// <summary>The picture the slot shows: its filler until media is set.</summary>
        public string PreviewPath
        {
            get { return _PreviewPath; }
            set { Set(ref _PreviewPath, value); }
        }

        /// <summary>Thumbnail of the media set by SetImg ("" while the slot shows its filler).</summary>
        public string OldImgSource { get; private set; } = string.Empty;

        /// <summary>Frames from the clip's start to the frame shown when the slot is checked.</summary>
        public int OffsetFrame { get; set; }

        public bool IsUserImport
        {
            get { return _IsUserImport; }
            set { Set(ref _IsUserImport, value); }
        }

        /// <summary>True when the slot holds a video that can be trimmed.</summary>
        public bool CanTrim
        {
            get { return _CanTrim; }
            set { Set(ref _CanTrim, value); }
        }

        public bool Checked
        {
            get { return _Checked; }
            set
            {
                if (Set(ref _Checked, value))
                {
                    CheckedChanged?.Invoke(this);
                }
            }
        }

        public IPlay PlayManager { get; set; }

        public TemplateEditViewModel TplEidtVm { get; private set; }

        public void SetTpEditVm(TemplateEditViewModel vm)
        {
            TplEidtVm = vm;
        }

        /// <summary>
        /// The slot source was dropped on this one: DropCompleted goes out when both are
        /// replaceable slots holding media, telling whether each media is long enough for the
        /// other slot (a picture always is; a video needs the slot's frames, Out - In + 1).
        /// </summary>
        public void Drop(ClipViewModel source)
        {
            if (source == this || !source.CanReplace || !CanReplace || source.ContentInfo == null || ContentInfo == null)
            {
                return;
            }
            DropCompleted?.Invoke(source, this, source.Fits(ContentInfo.RawModel) && Fits(source.ContentInfo.RawModel));
        }

        private bool Fits(MaterialModel media)
        {
            return media == null || media.Category == MediaType.Pictures
                || media.FpsLength >= int.Parse(TpContentInfo.Out) - int.Parse(TpContentInfo.In) + 1;
        }

        /// <summary>Shows the thumbnail of the content's media.</summary>
        public void SetImg(AddClipContent content)
        {
            string thumb = content?.RawModel?.ThumImagePath;
            if (string.IsNullOrEmpty(thumb))
            {
                return;
            }
            OldImgSource = thumb;
            PreviewPath = thumb;
        }

        /// <summary>The slot's first text background, made while the template is being filled.</summary>
        public void InitCutBgImg(string id, string path, string type)
        {
            CutBgImg(id, path, type, 1);
        }

        /// <summary>
        /// Makes the slot's text background (BoxModel.FontBgImg, beside its html page) from the
        /// media at path: a picture is taken as it is, a video falls back to the template's own
        /// background (FontInitBgImg). Mode 2 then tells AfterHandler, so the player reloads it.
        /// A slot without html page or text background has none.
        /// </summary>
        public void CutBgImg(string id, string path, string type, int mode)
        {
            if (string.IsNullOrEmpty(BoxModel.Html) || string.IsNullOrEmpty(BoxModel.FontBgImg))
            {
                return;
            }
            string folder = Path.Combine(PathUtils.CachePath + BoxModel.Html, TextBgFolder);
            string target = Path.Combine(folder, BoxModel.FontBgImg);
            string source = type == "image" && File.Exists(path)
                ? path
                : string.IsNullOrEmpty(BoxModel.FontInitBgImg) ? null : Path.Combine(folder, BoxModel.FontInitBgImg);
            if (source == null || !File.Exists(source))
            {
                return;
            }
            Directory.CreateDirectory(folder);
            if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(source, target, true);
            }
            if (mode == 2)
            {
                AfterHandler?.Invoke(this, BoxModel.FontBgImg);
            }
        }

        public void Dispose()
        {
            CheckedChanged = null;
            AfterHandler = null;
            DropCompleted = null;
            PlayManager = null;
            TplEidtVm = null;
        }
    }
}
