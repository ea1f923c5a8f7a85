// Stand-in for one native video engine process (the MLT-based engine the program reaches over local IPC).
// It keeps what it is told: tracks, clips, filters, transitions, the player's state and position, the
// project files it is asked to write, an export run. It renders and decodes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace MovieMaker.Communication
{
    /// <summary>
    /// Answers the engine's command texts from state it keeps in memory: tracks with their clips,
    /// filters and transitions are held as the JSON they were sent in, and saving or loading goes
    /// through MLT XML that carries that JSON in a content property, so a load gets it back.
    /// Playback and export have no frames behind them. The player's position is worked out from the
    /// clock, using frames per second taken from the profile name (25 when the name gives none). An
    /// export's progress runs ten times as fast, so a 250-frame export at 25 fps reaches its last
    /// frame after about one second.
    /// </summary>
    internal class EngineProcess
    {
        /// <summary>An export "encodes" this many times faster than real time.</summary>
        private const int ExportSpeed = 10;

        private readonly object _Lock = new object();
        private readonly List<EngineTrack> _Tracks = new List<EngineTrack>();
        private readonly List<JObject> _Filters = new List<JObject>();
        private readonly List<JObject> _Transitions = new List<JObject>();
        private readonly Dictionary<string, JToken> _SceneContents = new Dictionary<string, JToken>();

        private string _Profile = "atsc_450p_25";
        private string _CachePath;
        private bool _Playing;
        private int _StartFrame;
        private DateTime _StartTime;

        private bool _Exporting;
        private int _ExportTotal;
        private DateTime _ExportStart;

        public EngineProcess(int port)
        {
            Port = port;
        }

        public int Port { get; }

        public int WindowId { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>The player window's (the consumer's) profile; the project keeps its own.</summary>
        public string WindowProfile { get; private set; }

        public double Volume { get; private set; } = 1;

        public bool ConsumerRunning { get; private set; } = true;

        public double Fps
        {
            get
            {
                // The frame rate follows the size: atsc_450p_25, cif_320p_25, hdv_1080_25p_4_3 (then the ratio).
                int fps;
                Match rate = Regex.Match(_Profile, @"_(\d+)p?(_\d+_\d+)?$");
                return rate.Success && int.TryParse(rate.Groups[1].Value, out fps) && fps > 0 ? fps : 25;
            }
        }

        public int TotalFrames
        {
            get
            {
                lock (_Lock)
                {
                    return _Tracks.Count == 0 ? 0 : _Tracks.Max(t => t.Length);
                }
            }
        }

        public bool IsPlaying
        {
            get
            {
                lock (_Lock)
                {
                    Current();
                    return _Playing;
                }
            }
        }

        public int Position
        {
            get
            {
                lock (_Lock)
                {
                    return Current();
                }
            }
        }

        #region commands

        /// <summary>
        /// Runs one command text ({"command":..., "content":...}, or a "multi_action" batch).
        /// Returns what the engine answers: false for a text it cannot read or a command that fails.
        /// </summary>
        public bool Execute(string json)
        {
            JObject command = Parse(json);
            if (command == null)
            {
                return false;
            }
            lock (_Lock)
            {
                return Execute(command);
            }
        }

        private bool Execute(JObject command)
        {
            string name = (string)Get(command, "command");
            JToken content = Get(command, "content");
            JObject item = content as JObject;
            switch (name)
            {
                case "multi_action":
                    var actions = Get(command, "actions") as JArray;
                    return actions != null && actions.OfType<JObject>().Select(Execute).ToList().All(ok => ok);

                case "PROJECT_TIMELINE_CREATE":
                    // A new, empty timeline; with a FileName the engine also writes its project file.
                    Clear();
                    _Profile = (item == null ? null : Str(item, "Profile")) ?? _Profile;
                    return item == null || Str(item, "FileName") == null || Save(Str(item, "FileName"));
                case "removeAllTracks":
                    Clear();
                    return true;
                case "PROJECT_TIMELINE_ADD_TRACK":
                case "addTrack":
                case "add_track":
                    return item != null && AddTrack(item);

                case "addClip":
                case "add_clip":
                case "alter_clip":
                case "add_multi_clip":
                case "alter_multi_clip":
                case "ALERT":
                case "ALERT_MULTI_VIDEO":
                    return item != null && PutClip(item);

                case "addFilter":
                case "add_filter":
                case "AddFilter":
                case "ChangeFilter":
                    return item != null && Put(_Filters, item);
                case "DeleteFilter":
                case "remove_filter":
                    // The engine finds a filter by its id: a delete naming none finds nothing.
                    return item != null && (Str(item, "FilterID") ?? Str(item, "ID")) != null
                        && _Filters.RemoveAll(f => Str(f, "ID") == (Str(item, "FilterID") ?? Str(item, "ID"))) > 0;
                case "addVideoTransition":
                case "add_transition":
                    return item != null && Put(_Transitions, item);
                case "remove_transition":
                    return item != null && _Transitions.RemoveAll(t => Str(t, "ID") == Str(item, "ID")) > 0;
                case "update_3d_content":
                    if (item == null || Str(item, "ID") == null)
                    {
                        return false;
                    }
                    _SceneContents[Str(item, "ID")] = item;
                    return true;
                case "enquery_scenes_info":
                case "missing_clips":
                    return true;

                case "LOG":
                case "LOG_DIRECTORY":
                    _CachePath = item == null ? null : Str(item, "LogPath");
                    return _CachePath != null;
                case "saveProject":
                    return item != null && Str(item, "FileName") != null && Save(Str(item, "FileName"));
                case "LOAD":
                    return item != null && Load(Str(item, "FileName"));

                case "OPEN_MOVIE":
                case "createPreviewService":
                    if (item == null)
                    {
                        return false;
                    }
                    WindowProfile = Str(item, "Profile") ?? WindowProfile;
                    _CachePath = Str(item, "CachePath") ?? _CachePath;
                    SetWindow(item);
                    return true;
                case "startPlay":
                    SetWindow(item);
                    Seek(Int(item, "Position"));
                    _Playing = item != null && (bool?)Get(item, "AutoPlay") == true;
                    return true;
                case "pause":
                    Pause();
                    return true;
                case "PLAY_CONTROL":
                case "closePreview":
                    Stop();
                    return true;
                case "SEEK_FROM_POSITION":
                case "SeekStreamPos":
                case "SEEK_FULL_SCREEN":
                case "TIMELINE_SEEK":
                    Seek(Int(item, "Position"));
                    return true;
                case "resizeWin":
                case "PRE_FULL_SCREEN":
                case "RESET_DISPLAY":
                    SetWindow(item);
                    if (item != null && Get(item, "Position") != null)
                    {
                        Seek(Int(item, "Position"));
                    }
                    return true;
                case "PLAYER_FULLSCREEN_SET_BOUND":
                case "SEND_FULLSCREEN_BOUND_COMMAND":
                    return item != null;
                case "START_CONSUMER":
                    ConsumerRunning = true;
                    return true;
                case "STOP_CONSUMER":
                    ConsumerRunning = false;
                    _Playing = false;
                    return true;

                case "EXPORT_MOVIE":
                    return item != null && StartExport(item);
                case "STOPEXPORT_MOVIE":
                    _Exporting = false;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>EXPORT_TOTALPOS: frames of the running export; EXPORT_CURRENTPOS: the frame it has reached.</summary>
        public int GetFramePos(string json)
        {
            JObject command = Parse(json);
            lock (_Lock)
            {
                switch (command == null ? null : (string)Get(command, "command"))
                {
                    case "EXPORT_TOTALPOS":
                        return _ExportTotal;
                    case "EXPORT_CURRENTPOS":
                        return ExportPosition();
                    default:
                        return -1;
                }
            }
        }

        public bool VerifyExportCompleted()
        {
            lock (_Lock)
            {
                return _Exporting && ExportPosition() >= _ExportTotal - 1;
            }
        }

        /// <summary>SAVE_XMLFILE: writes the timeline as MLT XML into the engine's cache folder and gives its path.</summary>
        public string SaveXmlFile()
        {
            lock (_Lock)
            {
                string folder = Path.Combine(_CachePath ?? Path.GetTempPath(), "mlt");
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "timeline_" + Port + ".mlt");
                return Save(file) ? file : null;
            }
        }

        #endregion

        #region player

        public void Play(int frame)
        {
            lock (_Lock)
            {
                Seek(frame);
                _Playing = TotalFrames > 0;
            }
        }

        public void Pause()
        {
            lock (_Lock)
            {
                _StartFrame = Current();
                _Playing = false;
            }
        }

        public void Stop()
        {
            lock (_Lock)
            {
                _Playing = false;
                _StartFrame = 0;
            }
        }

        public void Seek(int frame)
        {
            lock (_Lock)
            {
                _StartFrame = Math.Max(0, Math.Min(frame, Math.Max(TotalFrames - 1, 0)));
                _StartTime = DateTime.UtcNow;
            }
        }

        public bool SetVolume(double volume)
        {
            if (volume < 0 || volume > 1)
            {
                return false;
            }
            Volume = volume;
            return true;
        }

        public void Resize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void OpenWindow(int windowId, int width, int height, string profile)
        {
            lock (_Lock)
            {
                WindowId = windowId;
                Width = width;
                Height = height;
                WindowProfile = profile ?? WindowProfile;
            }
        }

        /// <summary>While playing, the position follows the clock and stops on the last frame.</summary>
        private int Current()
        {
            if (!_Playing)
            {
                return _StartFrame;
            }
            int last = Math.Max(TotalFrames - 1, 0);
            int frame = _StartFrame + (int)((DateTime.UtcNow - _StartTime).TotalSeconds * Fps);
            if (frame >= last)
            {
                _Playing = false;
                _StartFrame = last;
                return last;
            }
            return frame;
        }

        private void SetWindow(JObject item)
        {
            if (item == null)
            {
                return;
            }
            if (Get(item, "WindowID") != null)
            {
                WindowId = Int(item, "WindowID");
            }
            if (Get(item, "Width") != null)
            {
                Width = Int(item, "Width");
                Height = Int(item, "Height");
            }
        }

        #endregion

        #region timeline

        private void Clear()
        {
            _Tracks.Clear();
            _Filters.Clear();
            _Transitions.Clear();
            _SceneContents.Clear();
            _Playing = false;
            _StartFrame = 0;
        }

        private bool AddTrack(JObject item)
        {
            string id = Str(item, "ID") ?? Str(item, "TrackID");
            if (id == null)
            {
                return false;
            }
            _Tracks.RemoveAll(t => t.Id == id);
            _Tracks.Add(new EngineTrack { Id = id, Type = Str(item, "Type") ?? Str(item, "TrackType") });
            return true;
        }

        /// <summary>
        /// Adds a clip to its track at Index. A clip with the ID of one the engine has is an alter:
        /// what is sent is laid over the kept clip (sub clips and effects by their ID), and the clip
        /// keeps its place unless an Index comes with it. A clip for an unknown track is refused.
        /// </summary>
        private bool PutClip(JObject item)
        {
            string id = Str(item, "ID");
            EngineTrack oldTrack = id == null ? null : _Tracks.FirstOrDefault(t => t.Clips.Any(c => c.Id == id));
            EngineClip old = oldTrack?.Clips.First(c => c.Id == id);
            JObject content = old == null ? item : Merge(old.Content, item);
            string trackId = Str(content, "TrackID") ?? _Tracks.FirstOrDefault()?.Id;
            EngineTrack track = _Tracks.FirstOrDefault(t => t.Id == trackId);
            if (track == null)
            {
                return false;
            }
            int index = track.Clips.Count;
            if (old != null)
            {
                index = oldTrack.Clips.IndexOf(old);
                oldTrack.Clips.Remove(old);
                index = track == oldTrack ? index : track.Clips.Count;
            }
            if (Get(item, "Index") != null)
            {
                index = Int(item, "Index");
            }
            track.Clips.Insert(Math.Max(0, Math.Min(index, track.Clips.Count)), EngineClip.From(content));
            return true;
        }

        private static JObject Merge(JObject kept, JObject sent)
        {
            var merged = (JObject)kept.DeepClone();
            foreach (var property in sent.Properties())
            {
                var keptItems = merged[property.Name] as JArray;
                var sentItems = property.Value as JArray;
                if (keptItems == null || sentItems == null)
                {
                    merged[property.Name] = property.Value.DeepClone();
                    continue;
                }
                foreach (var sub in sentItems.OfType<JObject>())
                {
                    var same = keptItems.OfType<JObject>().FirstOrDefault(k => Str(k, "ID") != null && Str(k, "ID") == Str(sub, "ID"));
                    if (same != null)
                    {
                        same.Replace(sub.DeepClone());
                    }
                    else
                    {
                        keptItems.Add(sub.DeepClone());
                    }
                }
            }
            return merged;
        }

        private static bool Put(List<JObject> list, JObject item)
        {
            string id = Str(item, "ID");
            int old = list.FindIndex(f => id != null && Str(f, "ID") == id);
            if (old >= 0)
            {
                list[old] = item;
            }
            else
            {
                list.Add(item);
            }
            return true;
        }

        /// <summary>EXPORT_MOVIE: reads the project the export is made from and keeps what is to be made.</summary>
        private bool StartExport(JObject item)
        {
            var loaded = new EngineProcess(Port);
            if (!loaded.Load(Str(item, "XmlFile")))
            {
                return false;
            }
            _ExportTotal = loaded.TotalFrames;
            _ExportStart = DateTime.UtcNow;
            _Exporting = true;
            var video = Get(item, "Video") as JObject;
            EngineExport.Last = new EngineExport
            {
                FileName = Str(item, "FileName"),
                Quality = Str(item, "QulityLevel"),
                VideoEncoder = Str(video, "Encoder"),
                Width = Int(video, "Width"),
                Height = Int(video, "Height"),
                AudioEncoder = Str(Get(item, "Audio") as JObject, "Encoder"),
                Frames = _ExportTotal
            };
            return true;
        }

        private int ExportPosition()
        {
            if (!_Exporting)
            {
                return 0;
            }
            int frame = (int)((DateTime.UtcNow - _ExportStart).TotalSeconds * Fps * ExportSpeed);
            return Math.Min(frame, Math.Max(_ExportTotal - 1, 0));
        }

        #endregion

        #region MLT XML

        /// <summary>Writes the timeline as MLT XML: a producer per clip, a playlist per track, the filters and transitions in the tractor.</summary>
        private bool Save(string file)
        {
            var producers = new List<XElement>();
            var playlists = new List<XElement>();
            foreach (var track in _Tracks)
            {
                var playlist = new XElement("playlist", new XAttribute("id", track.Id), Properties(new Dictionary<string, string> { ["type"] = track.Type }));
                foreach (var clip in track.Clips)
                {
                    string producerId = clip.Id ?? "producer" + producers.Count;
                    producers.Add(new XElement("producer", new XAttribute("id", producerId), new XAttribute("in", clip.In), new XAttribute("out", clip.Out),
                        Properties(new Dictionary<string, string> { ["resource"] = clip.Resource, ["mlt_service"] = clip.Service, ["content"] = clip.Content.ToString(Newtonsoft.Json.Formatting.None) })));
                    if (clip.Blank > 0)
                    {
                        playlist.Add(new XElement("blank", new XAttribute("length", clip.Blank)));
                    }
                    playlist.Add(new XElement("entry", new XAttribute("producer", producerId), new XAttribute("in", clip.In), new XAttribute("out", clip.Out)));
                }
                playlists.Add(playlist);
            }
            var tractor = new XElement("tractor", new XAttribute("id", "tractor0"),
                new XElement("multitrack", _Tracks.Select(t => new XElement("track", new XAttribute("producer", t.Id)))),
                _Filters.Select(f => new XElement("filter", new XAttribute("id", Str(f, "ID") ?? ""), Properties(Flat(f)), Content(f))),
                _Transitions.Select(t => new XElement("transition", new XAttribute("id", Str(t, "ID") ?? ""), Properties(Flat(t)), Content(t))));
            var doc = new XDocument(new XElement("mlt", new XAttribute("profile", _Profile), producers, playlists, tractor));
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                doc.Save(file);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>Reads an MLT XML project: each playlist becomes a track, each entry a clip, a blank the gap before the next clip.</summary>
        private bool Load(string file)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(file);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is System.Xml.XmlException || e is NotSupportedException)
            {
                return false;
            }
            Clear();
            _Profile = (string)doc.Root.Attribute("profile") ?? _Profile;
            var producers = doc.Root.Elements("producer").ToDictionary(p => (string)p.Attribute("id") ?? "", p => p);
            foreach (var playlist in doc.Root.Elements("playlist"))
            {
                var track = new EngineTrack { Id = (string)playlist.Attribute("id"), Type = Property(playlist, "type") };
                int blank = 0;
                foreach (var element in playlist.Elements())
                {
                    if (element.Name == "blank")
                    {
                        blank += (int?)element.Attribute("length") ?? 0;
                    }
                    else if (element.Name == "entry")
                    {
                        string producerId = (string)element.Attribute("producer") ?? "";
                        XElement producer;
                        producers.TryGetValue(producerId, out producer);
                        string content = producer == null ? null : Property(producer, "content");
                        track.Clips.Add(new EngineClip
                        {
                            Id = producerId,
                            In = (int?)element.Attribute("in") ?? 0,
                            Out = (int?)element.Attribute("out") ?? 0,
                            Blank = blank,
                            Resource = producer == null ? null : Property(producer, "resource"),
                            Service = producer == null ? null : Property(producer, "mlt_service"),
                            Content = content == null ? new JObject() : JObject.Parse(content)
                        });
                        blank = 0;
                    }
                }
                _Tracks.Add(track);
            }
            var tractor = doc.Root.Element("tractor");
            if (tractor != null)
            {
                _Filters.AddRange(Contents(tractor.Elements("filter")));
                _Transitions.AddRange(Contents(tractor.Elements("transition")));
            }
            return true;
        }

        /// <summary>A filter or transition as it was told, kept whole beside its flat properties.</summary>
        private static XElement Content(JObject item)
        {
            return new XElement("property", new XAttribute("name", "content"), item.ToString(Newtonsoft.Json.Formatting.None));
        }

        private static IEnumerable<JObject> Contents(IEnumerable<XElement> elements)
        {
            return elements.Select(e => Property(e, "content")).Where(c => c != null).Select(JObject.Parse);
        }

        private static IEnumerable<XElement> Properties(IDictionary<string, string> values)
        {
            return values.Where(v => v.Value != null).Select(v => new XElement("property", new XAttribute("name", v.Key), v.Value));
        }

        private static string Property(XElement element, string name)
        {
            return (string)element.Elements("property").FirstOrDefault(p => (string)p.Attribute("name") == name);
        }

        private static Dictionary<string, string> Flat(JObject item)
        {
            return item.Properties().Where(p => p.Value is JValue).ToDictionary(p => p.Name, p => ((JValue)p.Value).ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region json

        private static JObject Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JObject.Parse(json);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return null;
            }
        }

        internal static JToken Get(JObject item, string name)
        {
            var token = item?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token;
        }

        internal static string Str(JObject item, string name)
        {
            return (string)Get(item, name);
        }

        internal static int Int(JObject item, string name)
        {
            double value;
            var token = Get(item, name) as JValue;
            return token != null && double.TryParse(Convert.ToString(token.Value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? (int)value
                : 0;
        }

        #endregion
    }

    /// <summary>
    /// What an export engine was told to make (EXPORT_MOVIE): the output file, its encoders, size
    /// and quality, and the frames of the project it reads. The stand-in writes no file.
    /// </summary>
    public class EngineExport
    {
        /// <summary>The export an engine was last told to run; null before the first.</summary>
        public static EngineExport Last { get; internal set; }

        public string FileName { get; internal set; }

        public string Quality { get; internal set; }

        public string VideoEncoder { get; internal set; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        public string AudioEncoder { get; internal set; }

        public int Frames { get; internal set; }
    }

    internal class EngineTrack
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public List<EngineClip> Clips { get; } = new List<EngineClip>();

        /// <summary>Frames to the end of the last clip, gaps included.</summary>
        public int Length
        {
            get { return Clips.Sum(c => c.Blank + c.Length); }
        }
    }

    internal class EngineClip
    {
        public string Id { get; set; }

        /// <summary>First and last frame of the source used (Out is inclusive).</summary>
        public int In { get; set; }

        public int Out { get; set; }

        /// <summary>Empty frames before the clip.</summary>
        public int Blank { get; set; }

        public string Resource { get; set; }

        public string Service { get; set; }

        /// <summary>What the program sent for the clip, kept as it came.</summary>
        public JObject Content { get; set; }

        public int Length
        {
            get { return Math.Max(Out - In + 1, 0); }
        }

        public static EngineClip From(JObject item)
        {
            return new EngineClip
            {
                Id = EngineProcess.Str(item, "ID"),
                In = EngineProcess.Int(item, "In"),
                Out = EngineProcess.Int(item, "Out"),
                Blank = EngineProcess.Int(item, "BlankLength"),
                Resource = EngineProcess.Str(item, "Resource"),
                Service = EngineProcess.Str(item, "MltService"),
                Content = item
            };
        }
    }
}
