using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Models;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.Model.ProjectManagementModel;
using MovieMaker.StoryTimeline.Manage;
using MovieMaker.StoryTimeline.Unitity;
using MVVMLight.Messaging;

namespace MovieMaker.StoryTimeline.TimeLine
{
    /// <summary>
    /// The timeline's logic. The current project's first operation log is what it shows; each change
    /// is told to the engine first and kept in the log only when the engine takes it, then the
    /// project is marked changed and RePlay_Token makes the player read the engine again. It takes
    /// media, effects, transitions, animations and pan-zoom from the panels' tokens, applies them
    /// to the selected clip, and announces the selection.
    /// </summary>
    public class TimeLineModel
    {
        /// <summary>The tracks the player creates, top to bottom: main video/picture, two music, overlay.</summary>
        public static readonly string[] Tracks = { "Track0", "AudioTrack0", "AudioTrack1", "Track1" };

        /// <summary>Width of one frame and height of one track on the timeline (1 s is 50 px).</summary>
        public const double PixelsPerFrame = 2;

        public const double TrackHeight = 48;

        /// <summary>A picture stays on screen 5 s (the engine runs at 25 fps).</summary>
        public const int PictureFrames = 125;

        private const double FramesPerSecond = 25;

        /// <summary>A new transition overlaps the cut by 1 s, the default of the transition settings.</summary>
        private const double TransitionSeconds = 1.0;

        private readonly IMovieMakerClient _Client;
        private ProjectManagementModel _Project;
        private OptManager _OptManager;

        public TimeLineModel(IMovieMakerClient client)
        {
            _Client = client;
            Items = new List<TimeLineItem>();
            Messenger.Default.Register<List<MaterialModel>>(this, MessageTokenType.Media_Token_Add, materials => AddMedia(materials, null, 0));
            Messenger.Default.Register<Tuple<List<MaterialModel>, Point>>(this, MessageTokenType.ImportMaterialToTimeLine, t => AddMedia(t.Item1, TrackAt(t.Item2.Y), FrameAt(t.Item2.X)));
            Messenger.Default.Register<List<MaterialModel>>(this, MessageTokenType.DataCmdSend, ApplyData);
            Messenger.Default.Register<List<MaterialModel>>(this, MessageTokenType.FilterCmdSend, AddAnimation);
            Messenger.Default.Register<List<MaterialModel>>(this, MessageTokenType.DropToEditor, materials => materials.ForEach(ReplaceClipFilter));
            Messenger.Default.Register<Tuple<AddTransitionContent, Action<bool, TransitionType, double>>>(this, MessageTokenType.TRAN_UpdateTransitionParam, CheckTransition);
            Messenger.Default.Register<Tuple<AddTransitionContent, AddTransitionContent>>(this, MessageTokenType.TRAN_FinishedStep_2, ReplaceTransition);
            Messenger.Default.Register<string>(this, MessageTokenType.RePlay_Token, t => Refresh());
            Messenger.Default.Register<string>(this, MessageTokenType.CreateNewProject_Token, t => Refresh());
            Refresh();
        }

        /// <summary>Raised after the tiles or the selection changed (on the thread that changed them).</summary>
        public event EventHandler Changed;

        /// <summary>The tiles in time order per track; transitions after the clips.</summary>
        public IList<TimeLineItem> Items { get; private set; }

        public TimeLineItem SelectedItem { get; private set; }

        /// <summary>The operations of the current project (its first operation log); null with no project.</summary>
        public OptManager OptManager
        {
            get
            {
                var project = ProjectManagerImpl.Instance.CurrentProject;
                if (project == null)
                {
                    return null;
                }
                if (project != _Project)
                {
                    if (project._OperationLogs.Count == 0)
                    {
                        project._OperationLogs.Add(new ProjectManagementModel.OperationLog());
                    }
                    _Project = project;
                    _OptManager = new OptManager(project._OperationLogs[0]);
                }
                return _OptManager;
            }
        }

        private OperationLog Logs
        {
            get { return OptManager?.OptData.Logs; }
        }

        private AddClipContent SelectedClip
        {
            get { return SelectedItem?.ContentData as AddClipContent; }
        }

        /// <summary>The track under a height on the media panel (the last track below them all).</summary>
        public static string TrackAt(double y)
        {
            return Tracks[Math.Max(0, Math.Min((int)(y / TrackHeight), Tracks.Length - 1))];
        }

        public static int FrameAt(double x)
        {
            return Math.Max(0, (int)(x / PixelsPerFrame));
        }

        /// <summary>
        /// Selects the tile (null: none) and tells the panels: SelectedChanged and
        /// SelectionChanged_Token with the tile, PropertyEditEnable while it is a clip.
        /// </summary>
        public void Select(TimeLineItem item)
        {
            SelectedItem = item;
            MessengerHelper.Send<ITimeLineItem>(TimeLineTokenType.SelectedChanged, item);
            MessengerHelper.Send<ITimeLineItem>(TimeLineTokenType.SelectionChanged_Token, item);
            Messenger.Default.Send<bool>(item?.ContentData is AddClipContent, TimeLineTokenType.PropertyEditEnable);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Materials dragged from a panel and dropped at a point of the media panel: media are placed
        /// there; anything else goes to the clip under the point, which is selected and handed the
        /// materials under its panel's token.
        /// </summary>
        public void Drop(List<MaterialModel> materials, Point point)
        {
            if (materials == null || materials.Count == 0)
            {
                return;
            }
            string track = TrackAt(point.Y);
            int frame = FrameAt(point.X);
            if (materials.All(m => m._Type == MaterialType.Video || m._Type == MaterialType.Image))
            {
                AddMedia(materials, track, frame);
                return;
            }
            var item = Items.FirstOrDefault(i => !(i.ContentData is AddTransitionContent) && i.TrackID == track && i.Start <= frame && frame <= i.End);
            if (item == null)
            {
                return;
            }
            Select(item);
            switch (materials[0]._Type)
            {
                case MaterialType.AnimatedText:
                    Messenger.Default.Send(materials, MessageTokenType.FilterCmdSend);
                    break;
                case MaterialType.PanAndZoom:
                    Messenger.Default.Send(materials, MessageTokenType.DropToEditor);
                    break;
                default:
                    Messenger.Default.Send(materials, MessageTokenType.DataCmdSend);
                    break;
            }
        }

        /// <summary>
        /// Reads the tiles from the current project again. The selection stays on the same clip or
        /// transition (a changed transition keeps its ID); when it is gone, nothing is selected.
        /// </summary>
        public void Refresh()
        {
            var logs = Logs;
            var items = new List<TimeLineItem>();
            if (logs != null)
            {
                items.AddRange(logs._videos.OrderBy(c => c.Start).Select(c => new TimeLineItem(c, c.TrackID, c.Title, c.Start, c.End)));
                items.AddRange(logs._Audios.Where(a => a.ClipData != null).OrderBy(a => a.ClipData.Start)
                    .Select(a => new TimeLineItem(a, a.ClipData.TrackID, a.ClipData.Title, a.ClipData.Start, a.ClipData.End)));
                items.AddRange(logs._transitions.OrderBy(t => t.BeginTime).Select(t => new TimeLineItem(t, t.TrackID_A, t.Title, t.BeginTime, t.EndTime)));
            }
            Items = items;
            var selected = SelectedItem?.ContentData;
            var kept = selected == null ? null : items.FirstOrDefault(i => i.ContentData == selected
                || i.ContentData is AddTransitionContent transition && transition.ID != null && transition.ID == (selected as AddTransitionContent)?.ID);
            if (selected != null && kept == null)
            {
                Select(null);
                return;
            }
            SelectedItem = kept;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        #region media

        /// <summary>
        /// Puts each material on the track of its kind (music on a music track, the rest on a video
        /// track), the given one when it is of that kind, else the first. The first clip starts at
        /// the frame when that is past the track's last clip, otherwise right after it; the others
        /// follow; a material with no file is left out. The library then marks the added materials
        /// (Media_Token_MouseMove_Complete).
        /// </summary>
        private void AddMedia(List<MaterialModel> materials, string track, int frame)
        {
            var logs = Logs;
            if (logs == null || materials == null)
            {
                return;
            }
            var added = new List<string>();
            foreach (var material in materials)
            {
                if (material.SourceFileAddress == null && material.PreviewPath == null)
                {
                    // An online item not downloaded yet has no file to play.
                    continue;
                }
                bool audio = material.Category == MediaType.Music || FileOpration.AudioTypeList.Contains(Path.GetExtension(material.SourceFileAddress ?? material.PreviewPath ?? string.Empty));
                string target = track != null && IsAudioTrack(track) == audio ? track : (audio ? Tracks[1] : Tracks[0]);
                var onTrack = ClipsOn(logs, target).ToList();
                int end = onTrack.Count == 0 ? 0 : onTrack.Max(c => c.End) + 1;
                int start = Math.Max(end, frame);
                int length = Length(material);
                var clip = new AddClipContent
                {
                    ID = Guid.NewGuid().ToString("n"),
                    In = "0",
                    Out = (length - 1).ToString(CultureInfo.InvariantCulture),
                    TrackID = target,
                    RawModel = material,
                    Index = onTrack.Count,
                    MltService = material._Type == MaterialType.Image ? "freeimage" : "avformat",
                    Resource = material.SourceFileAddress ?? material.PreviewPath,
                    Title = material.DisplayName,
                    Type = audio ? ClipType.audio.ToString() : ClipType.VideoClip.ToString(),
                    BlankLength = (start - end).ToString(CultureInfo.InvariantCulture),
                    Start = start,
                    End = start + length - 1,
                    EffectIds = new List<AddFilterContent>()
                };
                if (!Send(MovieCommand.add_clip, clip))
                {
                    continue;
                }
                if (audio)
                {
                    // The music settings show the length as hh:mm:ss.
                    material.Duration = material.Duration ?? TimeSpan.FromSeconds(Math.Floor(length / FramesPerSecond)).ToString();
                    logs._Audios.Add(new AudioClipContent { ClipData = clip });
                }
                else
                {
                    logs._videos.Add(clip);
                }
                added.Add(material.ID);
                frame = 0;
            }
            if (added.Count == 0)
            {
                return;
            }
            Commit();
            Messenger.Default.Send(added, MessageTokenType.Media_Token_MouseMove_Complete);
        }

        /// <summary>Frames of a material: a picture's fixed time, else its length (read from the file when not known).</summary>
        private static int Length(MaterialModel material)
        {
            if (material._Type == MaterialType.Image)
            {
                return PictureFrames;
            }
            int length = material.FpsLength;
            if (length <= 0)
            {
                length = FileOpration.GetVideoProperties(material.SourceFileAddress ?? material.PreviewPath, null, 0)?.Video?.Length ?? 0;
            }
            return Math.Max(length, 1);
        }

        private static bool IsAudioTrack(string track)
        {
            return track == Tracks[1] || track == Tracks[2];
        }

        private static IEnumerable<AddClipContent> ClipsOn(OperationLog logs, string track)
        {
            return logs._videos.Concat(logs._Audios.Select(a => a.ClipData)).Where(c => c != null && c.TrackID == track);
        }

        /// <summary>
        /// The music settings of a music clip: its last frame (at most the file's), a fade in over
        /// its first fadeIn frames, a fade out from frame fadeOut to its end, and its volume. A fade
        /// of no length is taken off. Later clips on its track move with its end.
        /// </summary>
        public void ApplyMusicSettings(AudioClipContent audio, int outPoint, int fadeIn, int fadeOut, VolumeProperty volume)
        {
            var logs = Logs;
            var clip = audio.ClipData;
            if (logs == null)
            {
                return;
            }
            int first = int.Parse(clip.In, CultureInfo.InvariantCulture);
            int last = Math.Max(first, clip.RawModel == null ? outPoint : Math.Min(outPoint, Length(clip.RawModel) - 1));
            // The fade out keeps its length when the end is held at the file's.
            fadeOut -= Math.Max(0, outPoint - last);
            var actions = new List<IAction> { new JsonActionBase(MovieCommand.alter_clip, clip.ToAlterClip(clip.In, last.ToString(CultureInfo.InvariantCulture), clip.Index)) };
            var effects = new List<AddFilterContent>();
            SetMusicFilter(audio, "volumefadein", fadeIn > 0, first, Math.Min(first + fadeIn, last), new Dictionary<object, object> { { "gain", "0" }, { "end", "1" } }, actions, effects);
            SetMusicFilter(audio, "volumefadeout", fadeOut < last, Math.Max(first, fadeOut - 1), last, new Dictionary<object, object> { { "gain", "1" }, { "end", "0" } }, actions, effects);
            SetMusicFilter(audio, "volume", true, first, last, new Dictionary<object, object> { { "gain", volume.Gain } }, actions, effects);
            if (!_Client.SendCommand(CommandBuilder.BuildMultActionCommand(actions)))
            {
                return;
            }
            int moved = clip.Start + last - first - clip.End;
            foreach (var later in logs._Audios.Where(a => a.ClipData.TrackID == clip.TrackID && a.ClipData.Start > clip.Start))
            {
                later.ClipData.Start += moved;
                later.ClipData.End += moved;
                later.Effects.ForEach(f => { f.BeginTime += moved; f.EndTime += moved; });
            }
            clip.Out = last.ToString(CultureInfo.InvariantCulture);
            clip.End = clip.Start + last - first;
            audio.Effects = effects;
            Commit();
        }

        /// <summary>Adds, changes or (when not wanted) deletes the music clip's filter of that title, from frame inPoint to outPoint of the clip.</summary>
        private static void SetMusicFilter(AudioClipContent audio, string title, bool wanted, int inPoint, int outPoint, Dictionary<object, object> property,
            List<IAction> actions, List<AddFilterContent> effects)
        {
            var clip = audio.ClipData;
            var old = audio.Effects.FirstOrDefault(f => string.Equals(f.Title, title, StringComparison.OrdinalIgnoreCase));
            if (!wanted)
            {
                if (old != null)
                {
                    actions.Add(new JsonActionBase(MovieCommand.DeleteFilter, new DeleteFilterContent { FilterID = old.ID, Index = clip.Index, TrackID = clip.TrackID }));
                }
                return;
            }
            var filter = new AddFilterContent
            {
                ID = old?.ID ?? Guid.NewGuid().ToString("n"),
                Title = title,
                TrackID = clip.TrackID,
                Index = clip.Index,
                In = inPoint.ToString(CultureInfo.InvariantCulture),
                Out = outPoint.ToString(CultureInfo.InvariantCulture),
                BeginTime = clip.Start + inPoint - int.Parse(clip.In, CultureInfo.InvariantCulture),
                EndTime = clip.Start + outPoint - int.Parse(clip.In, CultureInfo.InvariantCulture),
                Property = property
            };
            actions.Add(new JsonActionBase(old == null ? MovieCommand.AddFilter : MovieCommand.ChangeFilter, filter));
            effects.Add(filter);
        }

        #endregion

        #region effects, animations, pan-zoom, transitions

        /// <summary>DataCmdSend: a transition goes after the selected clip, an effect on it.</summary>
        private void ApplyData(List<MaterialModel> materials)
        {
            foreach (var material in materials)
            {
                if (material._Type == MaterialType.Transition)
                {
                    AddTransition(material);
                }
                else
                {
                    ReplaceClipFilter(material);
                }
            }
        }

        /// <summary>
        /// The selected clip's filter of the material's kind (its effect, its pan-zoom) is replaced
        /// by the material; the "None" item only removes it.
        /// </summary>
        private void ReplaceClipFilter(MaterialModel material)
        {
            var clip = SelectedClip;
            if (clip == null)
            {
                return;
            }
            clip.EffectIds = clip.EffectIds ?? new List<AddFilterContent>();
            var old = clip.EffectIds.Where(f => f.RawModel != null && f.RawModel._Type == material._Type).ToList();
            var actions = new List<IAction>();
            actions.AddRange(old.Select(f => new JsonActionBase(MovieCommand.DeleteFilter, new DeleteFilterContent { FilterID = f.ID, Index = clip.Index, TrackID = clip.TrackID })));
            AddFilterContent filter = null;
            if (!string.Equals(material.DisplayName, "none", StringComparison.OrdinalIgnoreCase))
            {
                filter = NewFilter(clip, material);
                actions.Add(new JsonActionBase(MovieCommand.AddFilter, filter));
            }
            if (actions.Count == 0 || !_Client.SendCommand(CommandBuilder.BuildMultActionCommand(actions)))
            {
                return;
            }
            clip.EffectIds.RemoveAll(old.Contains);
            if (filter != null)
            {
                clip.EffectIds.Add(filter);
            }
            Commit();
        }

        /// <summary>FilterCmdSend: each animation plays over the selected clip's time, on its track.</summary>
        private void AddAnimation(List<MaterialModel> materials)
        {
            var clip = SelectedClip;
            var logs = Logs;
            if (clip == null || logs == null)
            {
                return;
            }
            int count = logs._filters.Count;
            foreach (var material in materials)
            {
                var filter = NewFilter(clip, material);
                if (!filter.Property.ContainsKey("resource") && material.PreviewPath != null)
                {
                    filter.Property["resource"] = material.PreviewPath;
                }
                if (Send(MovieCommand.AddFilter, filter))
                {
                    logs._filters.Add(filter);
                }
            }
            if (logs._filters.Count > count)
            {
                Commit();
            }
        }

        /// <summary>A filter of the material over the whole clip (In/Out within the clip, Begin/EndTime on the timeline).</summary>
        private static AddFilterContent NewFilter(AddClipContent clip, MaterialModel material)
        {
            return new AddFilterContent
            {
                ID = Guid.NewGuid().ToString("n"),
                Title = material.EffectName ?? material.DisplayName,
                TrackID = clip.TrackID,
                Index = clip.Index,
                In = clip.In,
                Out = clip.Out,
                BeginTime = clip.Start,
                EndTime = clip.End,
                RawModel = material,
                Property = material.EffectJson == null
                    ? new Dictionary<object, object>()
                    : material.EffectJson.ToDictionary(p => (object)p.Key, p => (object)p.Value)
            };
        }

        /// <summary>
        /// The transition from the selected clip to the next one on its track, overlapping the cut,
        /// in place of one already there; it is one undo step and becomes the selection (its
        /// settings open). Nothing happens without a next clip or when it does not fit both clips.
        /// </summary>
        private void AddTransition(MaterialModel material)
        {
            var clipA = SelectedClip;
            var logs = Logs;
            if (clipA == null || logs == null)
            {
                return;
            }
            var clipB = logs._videos.Where(c => c.TrackID == clipA.TrackID && c.Start > clipA.Start).OrderBy(c => c.Start).FirstOrDefault();
            if (clipB == null)
            {
                return;
            }
            var transition = TransitionUtil.CreateTransitionContent(clipA, clipB, TransitionType.OVERLAP, material, TransitionSeconds, OptManager.OptData);
            if (!Fits(transition, clipA, clipB))
            {
                return;
            }
            var update = new TransitionUpdate();
            var old = logs._transitions.FirstOrDefault(t => t.ClipAID == clipA.ID && t.ClipBID == clipB.ID);
            var step = new CommandModel();
            if (old != null)
            {
                step.Add(update.GetDeleteCommand(old).JsonContentList);
            }
            step.Add(update.GetAddCommand(transition).JsonContentList);
            if (!step.JsonContentList.All(_Client.SendCommand))
            {
                return;
            }
            CommandFactory.Instance.AddCommand(step);
            logs._transitions.Remove(old);
            logs._transitions.Add(transition);
            Commit();
            Select(Items.FirstOrDefault(i => i.ContentData == transition));
        }

        /// <summary>
        /// The transition settings ask whether their new duration and mode can be taken: the
        /// answer (through their callback) is whether the transition still fits both clips.
        /// </summary>
        private void CheckTransition(Tuple<AddTransitionContent, Action<bool, TransitionType, double>> request)
        {
            var setting = request.Item1;
            var logs = Logs;
            bool fits = logs != null && Fits(setting, logs._videos.FirstOrDefault(c => c.ID == setting.ClipAID), logs._videos.FirstOrDefault(c => c.ID == setting.ClipBID));
            request.Item2(fits, setting.TransitionType, setting.Duration);
        }

        /// <summary>
        /// The transition settings changed a transition (the project's list and the undo step are
        /// theirs): the engine takes the new one in place of the old (same ID).
        /// </summary>
        private void ReplaceTransition(Tuple<AddTransitionContent, AddTransitionContent> change)
        {
            var update = new TransitionUpdate();
            _Client.SendCommand(update.GetDeleteCommand(change.Item1).JsonContentList[0]);
            if (_Client.SendCommand(update.GetAddCommand(change.Item2).JsonContentList[0]))
            {
                Commit();
            }
        }

        /// <summary>A transition fits when it is no longer than either of its clips.</summary>
        private static bool Fits(AddTransitionContent transition, AddClipContent clipA, AddClipContent clipB)
        {
            int frames = (int)Math.Round(transition.Duration * FramesPerSecond);
            return clipA != null && clipB != null && frames <= clipA.End - clipA.Start + 1 && frames <= clipB.End - clipB.Start + 1;
        }

        #endregion

        private bool Send(MovieCommand command, object content)
        {
            return _Client.SendCommand(CommandBuilder.BuildCommand(command, content));
        }

        /// <summary>After a change: the project is changed, and the player reads the engine again (the tiles follow).</summary>
        private void Commit()
        {
            ProjectManagerImpl.Instance.Changed = true;
            Messenger.Default.Send(string.Empty, MessageTokenType.RePlay_Token);
        }
    }
}
