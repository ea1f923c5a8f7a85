/*
 * Edits one clip's picture properties: contrast, saturation, brightness, a 3D LUT, horizontal and
 * vertical flip, and rotation. The values live in the clip's AttributeInfo, and each change
 * becomes JSON filter commands sent to MovieMakerClient.DefaultContext. While RecordStep is true,
 * the property setters push undo entries onto RedoUndoManager; UndoExcute turns the flag off while
 * it replays an entry. Slider setters only store values, and the basic filter is rebuilt in
 * DoBscCore, reached through DoBsc's event queue or after a slider undo. Flip and rotate changes
 * update a rotate/flip state list, match it to one operation, and rebuild the flip and rotate
 * filters from scratch.
 */
using WelteTra.AppStart;
using WelteTra.Modules.PropertyEffectModule.Models;
using WelteTra.Modules.PropertyEffectModule.Service;
using MovieMaker.Bll;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Bll.Services.ElementManager;
using MovieMaker.Common;
using MovieMaker.Common.Base;
using MovieMaker.Common.Log4Net;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Models;
using MovieMaker.Models.Base;
using MovieMaker.Models.Ext;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.JsonModels;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using MovieMaker.Models.PropertyEffects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WelteTra.Modules.PropertyEffectModule
{
    /// <summary>
    /// Binds to one AddClipContent through the public constructor; almost every member reads
    /// m_clipContent.AttributeInfo, so that constructor must run before any property is touched.
    /// </summary>
    [Serializable]
    public class PropertyVM : ViewModelBase
    {
        #region CurrentState

        /// <summary>
        /// True only while ResetExcute runs, so the event-queue handler drops queued basic-filter
        /// work instead of sending it mid-reset.
        /// </summary>
        private bool m_isResetDoing = false;
        /// <summary>
        /// When false, the property setters change values without pushing undo entries; UndoExcute
        /// clears it so replaying an entry does not record a new one.
        /// </summary>
        public bool RecordStep { get; set; }

        #endregion CurrentState

        #region Implementation of

        /// <summary>
        /// Combo-box entry that SelectedLUT ignores, so choosing it never changes the stored LUT.
        /// </summary>
        public const string LoadLUT = "Load New LUT...";
        /// <summary>
        /// Stored in AttributeInfo.LUT3D to mean no LUT filter; it is listed in LUTS but never has
        /// a path in LUTSDic.
        /// </summary>
        public const string None = "None";
        /// <summary>
        /// Optional; SendCmd pauses it when it is playing before sending a command.
        /// </summary>
        public IPlay PlayManager { get; set; }
        /// <summary>
        /// Created in the constructor; its handler runs DoBscCore unless a reset is in progress.
        /// </summary>
        private EventQueue m_doBasicEventQueue;
        /// <summary>
        /// Model behind the current LUT filter, rebuilt on each new LUT and set to null when that
        /// filter is deleted.
        /// </summary>
        private Lut3dModel m_lut3dModel = null;

        #endregion Implementation of

        #region properties

        public ICommand CmdFlipH { get; set; }
        public ICommand CmdFlipV { get; set; }
        public ICommand CmdClockWise { get; set; }
        public ICommand CmdUnClockWise { get; set; }
        public ICommand CmdDelLUT { get; set; }
        public ICommand CmdUndo { get; set; }
        public ICommand CmdReset { get; set; }
        public ICommand CmdOK { get; set; }

        /// <summary>
        /// Slider positions are kept in the slider scale (default -100..100, with 0 as neutral) and
        /// mapped to filter values only in DoBscCore.
        /// </summary>
        public float CVal
        {
            get { return m_clipContent.AttributeInfo.Contrast; }
            set
            {
                // An entry is pushed only for a real change, so assigning the current value (as
                // the constructor does) records nothing; the old value is read before the store
                // below overwrites it.
                if (RecordStep && value != m_clipContent.AttributeInfo.Contrast)
                    RedoUndoManager.UndoStack.Push(new SliderValueChangedCommand(this, value, m_clipContent.AttributeInfo.Contrast, "CVal"));
                m_clipContent.AttributeInfo.Contrast = value;
                OnPropertyChanged(() => CVal);
            }
        }

        public float SVal
        {
            get { return m_clipContent.AttributeInfo.Saturation; }
            set
            {
                if (RecordStep && value != m_clipContent.AttributeInfo.Saturation)
                    RedoUndoManager.UndoStack.Push(new SliderValueChangedCommand(this, value, m_clipContent.AttributeInfo.Saturation, "SVal"));
                m_clipContent.AttributeInfo.Saturation = value;
                OnPropertyChanged(() => SVal);
            }
        }

        public float BVal
        {
            get { return m_clipContent.AttributeInfo.Brightness; }
            set
            {
                if (RecordStep && value != m_clipContent.AttributeInfo.Brightness)
                    RedoUndoManager.UndoStack.Push(new SliderValueChangedCommand(this, value, m_clipContent.AttributeInfo.Brightness, "BVal"));
                m_clipContent.AttributeInfo.Brightness = value;
                OnPropertyChanged(() => BVal);
            }
        }

        /// <summary>
        /// Display list for the combo box: None first, then cached LUT names, then any names saved
        /// in AttributeInfo.LUTS.
        /// </summary>
        public ObservableCollection<object> LUTS { get; set; }
        /// <summary>
        /// Maps LUT display names to file paths; SelectedLUT needs a name here to build a filter.
        /// </summary>
        public Dictionary<string, string> LUTSDic { get; private set; }

        public string SelectedLUT
        {
            get { return m_clipContent.AttributeInfo.LUT3D; }
            set
            {
                // Guard order matters: these two checks run before the undo push, so neither the
                // sentinel nor a repeated selection creates an undo entry.
                if (value == LoadLUT) return;
                if (m_clipContent.AttributeInfo.LUT3D == value) return;

                if (RecordStep)
                    RedoUndoManager.UndoStack.Push(new ComboboxIndexChangedCommand(this, value, m_clipContent.AttributeInfo.LUT3D));
                m_clipContent.AttributeInfo.LUT3D = value;
                OnPropertyChanged(() => SelectedLUT);
                // Stays empty for None; AddLutAdapter then only deletes the existing LUT filter.
                string lutPath = "";
                // A name missing from LUTSDic returns here after LUT3D and the change notification
                // are already updated, so no filter command is sent for it.
                if (value != None)
                    if (!LUTSDic.TryGetValue(value, out lutPath))
                        return;


                AddLutAdapter(lutPath, value);
                Console.WriteLine(@"Setting effect：" + value);
            }
        }

        private double _sliderMin;

        /// <summary>
        /// Raises a change notification only when the value differs; DoBscCore divides by SliderMax
        /// - SliderMin, so the two must differ.
        /// </summary>
        public double SliderMin
        {
            get { return _sliderMin; }
            set
            {
                if (value == _sliderMin) return;
                _sliderMin = value;
                OnPropertyChanged(() => SliderMin);
            }
        }

        private double _sliderMax;

        public double SliderMax
        {
            get { return _sliderMax; }
            set
            {
                if (value == _sliderMax) return;
                _sliderMax = value;
                OnPropertyChanged(() => SliderMax);
            }
        }

        #endregion properties

        #region ConstVal

        /// <summary>
        /// Filter ID templates, formatted once with the clip ID in the public constructor; with ID
        /// 7, "{0}_r1" becomes "7_r1", giving each clip its own rotate, flip, basic and LUT filter
        /// IDs.
        /// </summary>
        private string m_rotateID = "{0}_r1";
        private string m_vID = "{0}_v0";
        private string m_hID = "{0}_h3";
        private string m_bscID = "{0}_b2";
        private string m_lutID = "{0}_l4";
        /// <summary>
        /// Titles given to the flip filters built in GetAddFilpFilterAction.
        /// </summary>
        private readonly string m_hFlipName = "hflip";
        private readonly string m_vFlipName = "vflip";
        /// <summary>
        /// Scale factors recomputed on every call to GetAddRotateFilterAction: 1, or width/height
        /// for quarter turns.
        /// </summary>
        private float m_rotateRatioX = 1f;
        private float m_rotateRatioY = 1f;
        /// <summary>
        /// Output ranges for contrast and brightness, filled in the constructor; the saturation
        /// bounds set there are not read by DoBscCore, which uses fixed 0..1 and 1..3 ranges.
        /// </summary>
        private double m_cValMax;
        private double m_cValMin;
        private double m_sValMax;
        private double m_sValMin;
        private double m_bValMin;
        private double m_bValMax;

        #endregion ConstVal

        #region constructor

        /// <summary>
        /// Sets the slider scale and output ranges before InitCmd, then creates the basic-filter
        /// event queue.
        /// </summary>
        protected PropertyVM()
        {
            RecordStep = true;
            SliderMin = -100;
            SliderMax = 100;
            m_cValMin = 0.8;
            m_cValMax = 1.2;
            m_sValMin = 0;
            m_sValMax = 3;
            m_bValMin = -0.3;
            m_bValMax = 0.3;
            LUTSDic = new Dictionary<string, string>();
            LUTS = new ObservableCollection<object>();
            InitCmd();
            m_doBasicEventQueue = new EventQueue((s, e) =>
            {
                // Clearing the queue drops basic-filter work queued during a reset, because
                // ResetExcute removes the basic filter itself.
                if (m_isResetDoing)
                {
                    m_doBasicEventQueue.Clear();
                    return;
                }

                DoBscCore();
            }, 20);
        }

        private void UndoBscCore()
        {
            var diff = SliderMax - SliderMin;
            var cVal = 1d;
            var sVal = 1d;
            var bVal = 0d;

            if (CVal != 0)
                cVal = Fx(m_cValMin, m_cValMax, (CVal - SliderMin) / diff);

            if (SVal != 0)
                sVal = Fx(m_sValMin, m_sValMax, (SVal - SliderMin) / diff);

            bVal = Fx(m_bValMin, m_bValMax, (BVal - SliderMin) / diff);

            var json = GetDoBasicStr(cVal, sVal, bVal);

            if (string.IsNullOrEmpty(json)) return;
            SendCmd(json);
        }

        private void InitDefault()
        {
            LUTS.Add(None);
            var luts = CubeLUTFilesService.GetCache();
            foreach (var item in luts)
                AddLut(item);
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the collections, commands and queue exist
        /// before InitDefault fills LUTS.
        /// </summary>
        public PropertyVM(AddClipContent clipContent) : this()
        {
            // Runs before m_clipContent is set; it only touches the LUT collections.
            InitDefault();

            // The ID templates must be formatted after the clip is known and only once, since a
            // second Format would find no placeholder left.
            m_clipContent = clipContent;
            m_hID = string.Format(m_hID, m_clipContent.ID);
            m_vID = string.Format(m_vID, m_clipContent.ID);
            m_rotateID = string.Format(m_rotateID, m_clipContent.ID);
            m_bscID = string.Format(m_bscID, m_clipContent.ID);
            m_lutID = string.Format(m_lutID, m_clipContent.ID);
            // A clip without attributes gets neutral sliders, no LUT and the original rotate/flip
            // state.
            if (m_clipContent.AttributeInfo == null)
            {
                m_clipContent.AttributeInfo = new EffectAttributeModel();
                m_clipContent.AttributeInfo.Contrast = 0f;
                m_clipContent.AttributeInfo.Brightness = 0f;
                m_clipContent.AttributeInfo.Saturation = 0f;
                m_clipContent.AttributeInfo.LUT3D = None;
                m_clipContent.AttributeInfo.CurrentState = RotateFlipStateManager.GetOrgState();
            }

            // A fresh original state is set on every open, and reset checks and
            // GetRotateFlipJsonCmd compare CurrentState against it.
            m_clipContent.AttributeInfo.OriginalState = RotateFlipStateManager.GetOrgState();
            // These assignments store values already present, so the setters' equality checks keep
            // them off the undo stack.
            CVal = m_clipContent.AttributeInfo.Contrast;
            SVal = m_clipContent.AttributeInfo.Saturation;
            BVal = m_clipContent.AttributeInfo.Brightness;
            SelectedLUT = m_clipContent.AttributeInfo.LUT3D;
            // Saved names go only into LUTS, not LUTSDic, so selecting one of them stores the name
            // without sending a LUT filter.
            if (m_clipContent.AttributeInfo.LUTS != null && m_clipContent.AttributeInfo.LUTS.Count != 0)
                foreach (var obj in m_clipContent.AttributeInfo.LUTS)
                    LUTS.Add(obj);
        }

        #endregion constructor

        #region private methods

        /// <summary>
        /// CmdDelLUT, CmdUndo and CmdReset have CanExecute checks; the other commands are always
        /// enabled.
        /// </summary>
        private void InitCmd()
        {
            CmdFlipH = new CommandBase((x) => FlipHExcute(x));
            CmdFlipV = new CommandBase((x) => FlipVExcute(x));
            CmdClockWise = new CommandBase((x) => ClockWiseExcute(x));
            CmdUnClockWise = new CommandBase((x) => UnClockWiseExcute(x));
            CmdDelLUT = new CommandBase((x) => DelLUTExcute(x), (x) => DelLUTCanExcute(x));
            CmdUndo = new CommandBase((x) => UndoExcute(x), (x) => UndoCanExcute(x));
            CmdReset = new CommandBase((x) => ResetExcute(x), (x) => ResetCanExcute(x));
            CmdOK = new CommandBase((x) => OKExcute(x));
        }

        /// <summary>
        /// Builds one multi-action command: a delete for the current LUT filter if there is one,
        /// then an add for the new LUT unless fileName is None. Switching LUTs thus replaces the
        /// filter in a single send; choosing None with no LUT filter leaves the action list empty.
        /// </summary>
        private void AddLutAdapter(string filePath, string fileName)
        {
            if (m_clipContent == null) return;
            List<IAction> actions = new List<IAction>();
            if (m_clipContent.AttributeInfo.LutFilter != null)
            {
                var lutfilter = m_clipContent.AttributeInfo.LutFilter;
                var deleteFilter = new DeleteFilterContent
                {
                    FilterID = lutfilter.ID,
                    Index = m_clipContent.AttributeInfo.LutFilter.Index,
                    TrackID = lutfilter.TrackID,
                };
                var json1 = new JsonActionBase(MovieCommand.DeleteFilter, deleteFilter);
                actions.Add(json1);

                m_lut3dModel = null;
                m_clipContent.AttributeInfo.LutFilter = null;
            }

            if (fileName == None && m_clipContent.AttributeInfo.LutFilter != null)
            {
                var lutfilter = m_clipContent.AttributeInfo.LutFilter;
                var deleteFilter = new DeleteFilterContent
                {
                    FilterID = lutfilter.ID,
                    Index = m_clipContent.AttributeInfo.LutFilter.Index,
                    TrackID = lutfilter.TrackID,
                };
                var json1 = new JsonActionBase(MovieCommand.DeleteFilter, deleteFilter);
                actions.Add(json1);

                m_lut3dModel = null;
                m_clipContent.AttributeInfo.LutFilter = null;
            }

            // The new filter takes the clip's Index and TrackID and the per-clip LUT ID, so a
            // later delete can address it.
            if (fileName != None)
            {
                m_lut3dModel = new Lut3dModel();
                m_clipContent.AttributeInfo.LutFilter = new AddFilterContent { ID = m_lutID };
                m_lut3dModel.AvFile = filePath;
                // Keys are cast to object because AddFilterContent.Property is a
                // Dictionary<object, object>.
                var propertyKeyValue = m_lut3dModel.ToDictionaryByDataMember().ToDictionary(k => (object)k.Key, k => k.Value);
                m_clipContent.AttributeInfo.LutFilter.Index = m_clipContent.Index;
                m_clipContent.AttributeInfo.LutFilter.TrackID = m_clipContent.TrackID;
                m_clipContent.AttributeInfo.LutFilter.Property = propertyKeyValue;
                m_clipContent.AttributeInfo.LutFilter.Title = m_lut3dModel.Title;

                var json = new JsonActionBase(MovieCommand.AddFilter, m_clipContent.AttributeInfo.LutFilter);
                actions.Add(json);
            }
            // An empty result, such as from an empty action list, is not sent.
            var strCmd = CommandBuilder.BuildMultActionCommand(actions);
            if (string.IsNullOrEmpty(strCmd)) return;
            SendCmd(strCmd);
        }

        private bool DelLUTCanExcute(object obj)
        {
            return SelectedLUT != None;
        }

        private void DelLUTExcute(object obj)
        {
            SelectedLUT = None;
        }

        //Judge to cheak reset enable
        private bool JugeCanReset()
        {
            // Reset is enabled when any slider is off zero, a LUT is selected, or the rotate/flip
            // state differs from the original.
            if ((CVal != 0) || (SVal != 0) || (BVal != 0) || (SelectedLUT != None)
                || !Equals(m_clipContent.AttributeInfo.CurrentState, m_clipContent.AttributeInfo.OriginalState))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Ends the edit session: both undo and redo stacks are emptied before the edit region
        /// closes, so no steps carry over to another clip.
        /// </summary>
        private void OKExcute(object obj)
        {
            SystemState.IsEditState = false;
            RedoUndoManager.RedoStack.Clear();
            RedoUndoManager.UndoStack.Clear();
            SingletonBase<AppContextManager>.Instance.NavService.CloseView(RegionNames.EditRegion);
        }

        private bool ResetCanExcute(object obj)
        {
            return JugeCanReset();
        }

        private void SetDefaultVal()
        {
            CVal = 0;
            SVal = 0;
            BVal = 0;
        }

        /// <summary>
        /// Order matters: the flag is set first so queued basic work is dropped, the sliders and
        /// LUT go back to neutral, the state lists are rebuilt, and every filter is deleted in one
        /// command.
        /// </summary>
        private void ResetExcute(object obj)
        {
            m_isResetDoing = true;
            // These setters still push undo entries because RecordStep stays true; the stacks are
            // cleared at the end of the reset.
            SetDefaultVal();
            // Through the setter this deletes the LUT filter at once; ClearPropertyEffect below
            // catches any LUT filter still left.
            SelectedLUT = None;
            m_clipContent.AttributeInfo.CurrentState.Clear();
            m_clipContent.AttributeInfo.OriginalState = RotateFlipStateManager.GetOrgState();
            m_clipContent.AttributeInfo.CurrentState = RotateFlipStateManager.GetOrgState();
            // The backing fields are written directly, so no flip command or undo entry is
            // produced; the flip filters go in ClearPropertyEffect.
            m_clipContent.AttributeInfo.FlipH = m_clipContent.AttributeInfo.FlipV = false;
            ClearPropertyEffect();

            // Clearing after all setters have run discards the entries the reset itself pushed.
            RedoUndoManager.RedoStack.Clear();
            RedoUndoManager.UndoStack.Clear();
            m_isResetDoing = false;
        }

        /// <summary>
        /// Pops the newest entry, undoes it with recording off, and moves it to the redo stack.
        /// </summary>
        private void UndoExcute(object obj)
        {
            if (RedoUndoManager.UndoStack.Count == 0) return;
            // Without this, the setters run by cmd.Undo would push fresh undo entries.
            RecordStep = false;

            var cmd = RedoUndoManager.UndoStack.Pop();

            cmd.Undo();
            // A slider step only stores the position back; the basic filter is sent here.
            if (cmd is SliderValueChangedCommand)
                DoBscCore();

            RedoUndoManager.RedoStack.Push(cmd);

            RecordStep = true;
        }

        private bool UndoCanExcute(object obj)
        {
            return RedoUndoManager.UndoStack.Count != 0;
        }

        /// <summary>
        /// The value is handed to DoRotate, which applies it to the rotate/flip state; CmdClockWise
        /// passes 270 for the opposite turn.
        /// </summary>
        private void UnClockWiseExcute(object obj)
        {
            Angle = 90;
        }

        private void ClockWiseExcute(object obj)
        {
            Angle = 270;
        }

        /// <summary>
        /// Toggles through the FlipV setter so the change is recorded and the flip and rotate
        /// filters are rebuilt.
        /// </summary>
        private void FlipVExcute(object obj)
        {
            if (m_clipContent == null) return;
            FlipV = !FlipV;
        }

        /// <summary>
        /// The setter always records and sends, even when the value is unchanged, because it has no
        /// equality check.
        /// </summary>
        public bool FlipV
        {
            get { return m_clipContent.AttributeInfo.FlipV; }
            set
            {
                if (RecordStep)
                    RedoUndoManager.UndoStack.Push(new FlipChangedCommand(this, value, m_clipContent.AttributeInfo.FlipV, "FlipV"));
                m_clipContent.AttributeInfo.FlipV = value;

                // DoFlip updates CurrentState and m_optCmd; GetRotateFlipJsonCmd depends on both,
                // so it must run after DoFlip.
                DoFlip(new KeyValuePair<string, string>("avfilter.vflip", m_clipContent.AttributeInfo.FlipV ? "1" : "0"),
                        m_vID, m_vFlipName);
                var json = GetRotateFlipJsonCmd();
                SendCmd(json);
            }
        }

        public bool FlipH
        {
            get { return m_clipContent.AttributeInfo.FlipH; }
            set
            {
                if (RecordStep)
                    RedoUndoManager.UndoStack.Push(new FlipChangedCommand(this, value, m_clipContent.AttributeInfo.FlipH, "FlipH"));
                m_clipContent.AttributeInfo.FlipH = value;

                DoFlip(new KeyValuePair<string, string>("avfilter.hflip", m_clipContent.AttributeInfo.FlipH ? "1" : "0"),
                         m_hID, m_hFlipName);
                var json = GetRotateFlipJsonCmd();
                SendCmd(json);
            }
        }

        private void FlipHExcute(object obj)
        {
            if (m_clipContent == null) return;
            FlipH = !FlipH;
        }

        #endregion private methods

        #region Add or Delete LUTS

        /// <summary>
        /// Dictionary.Add throws on a duplicate name, so each LUT name can be added only once until
        /// ClearLut.
        /// </summary>
        public void AddLut(KeyValuePair<string, string> kv)
        {
            LUTSDic.Add(kv.Key, kv.Value);
            LUTS.Add(kv.Key);
        }

        /// <summary>
        /// Also removes the None entry from LUTS.
        /// </summary>
        public void ClearLut()
        {
            LUTSDic.Clear();
            LUTS.Clear();
        }

        #endregion Add or Delete LUTS

        #region Execute Command

        /// <summary>
        /// Chooses among three commands: AddFilter when the clip has no basic filter yet (even at
        /// neutral values), DeleteFilter when the values are neutral (1, 1, 0), and ChangeFilter
        /// otherwise. The neutral check uses exact equality, which DoBscCore produces at slider 0:
        /// 1 for contrast and saturation, and 0 for brightness.
        /// </summary>
        private string GetDoBasicStr(double cVal, double sVal, double bVal)
        {
            string json = string.Empty;
            if (m_clipContent == null) return json;
            if (m_clipContent.AttributeInfo.FilterBsc == null)
            {
                var node = GetAddBscFilterAction(cVal, sVal, bVal);
                m_clipContent.AttributeInfo.FilterBsc = node.Item1;
                json = CommandBuilder.BuildCommand(MovieCommand.AddFilter, m_clipContent.AttributeInfo.FilterBsc);
                return json;
            }

            if ((cVal == 1) && (sVal == 1) && (bVal == 0))
            {
                var deleteFilter = new DeleteFilterContent
                {
                    FilterID = m_clipContent.AttributeInfo.FilterBsc.ID,
                    Index = m_clipContent.Index,
                    TrackID = m_clipContent.TrackID,
                };
                json = CommandBuilder.BuildCommand(MovieCommand.DeleteFilter, deleteFilter);
                // Cleared so the next non-neutral change goes through the AddFilter branch again.
                m_clipContent.AttributeInfo.FilterBsc = null;
                return json;
            }

            // m_basicDic is the same object already held as FilterBsc.Property, so clearing it
            // also empties the stored filter's properties until they are refilled below.
            m_basicDic.Clear();
            m_basicDic.Add("av.contrast", cVal.ToString());
            m_basicDic.Add("av.brightness", bVal.ToString());
            m_basicDic.Add("av.saturation", sVal.ToString());
            m_clipContent.AttributeInfo.FilterBsc.Property = m_basicDic;
            var model = m_clipContent.AttributeInfo.FilterBsc;
            json = CommandBuilder.BuildCommand(MovieCommand.ChangeFilter, model);
            return json;
        }

        /// <summary>
        /// Shared by GetAddBscFilterAction and GetDoBasicStr and reused as the basic filter's
        /// Property.
        /// </summary>
        private Dictionary<object, object> m_basicDic = new Dictionary<object, object>();

        /// <summary>
        /// Entry point for slider changes: any pending queued event is cleared before the queue's
        /// handler is called, and that handler sends DoBscCore's result unless a reset is in
        /// progress.
        /// </summary>
        public void DoBsc()
        {
            if (m_doBasicEventQueue == null) return;
            m_doBasicEventQueue.Clear();
            m_doBasicEventQueue.OnHandler(null, null);
        }

        private bool DeleteCanExcute(object obj)
        {
            return true;
        }

        private void DeleteExcute(object obj)
        {
        }

        /// <summary>
        /// The clip being edited; set once in the public constructor.
        /// </summary>
        private AddClipContent m_clipContent;
        /// <summary>
        /// Operation matched by RotateFlipStateManager for the current state; GetRotateFlipJsonCmd
        /// builds its filters from it.
        /// </summary>
        private OperationCmd m_optCmd;

        /// <summary>
        /// Only updates CurrentState and m_optCmd; sending is left to the caller.
        /// </summary>
        private void DoFlip(KeyValuePair<string, string> property, string filterID, string filterName)
        {
            if (m_clipContent == null) return;

            if (property.Key == "avfilter.vflip")
            {
                if (property.Value == "1")
                {
                    RotateFlipStateManager.AddFlipV(m_clipContent.AttributeInfo.CurrentState);
                }
                else if (property.Value == "0")
                {
                    RotateFlipStateManager.SubFlipV(m_clipContent.AttributeInfo.CurrentState);
                }
            }
            else if (property.Key == "avfilter.hflip")
            {
                if (property.Value == "1")
                {
                    RotateFlipStateManager.AddFlipH(m_clipContent.AttributeInfo.CurrentState);
                }
                else if (property.Value == "0")
                {
                    RotateFlipStateManager.SubFlipH(m_clipContent.AttributeInfo.CurrentState);
                }
            }
            // If Match returns null, m_optCmd keeps its earlier value; an empty result sets it to
            // null, and GetRotateFlipJsonCmd then returns an empty string.
            var opt = RotateFlipStateManager.Match(m_clipContent.AttributeInfo.CurrentState);
            if (opt != null)
            {
                m_optCmd = opt.FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds a one-property flip filter with the given ID and title and returns both the
        /// model, kept in AttributeInfo, and its AddFilter action.
        /// </summary>
        private Tuple<AddFilterContent, JsonActionBase> GetAddFilpFilterAction(KeyValuePair<string, string> propertyKeyValue, string filterID, string filterName)
        {
            var dic = new Dictionary<object, object>();
            dic.Add(propertyKeyValue.Key, propertyKeyValue.Value);
            var model = new AddFilterContent()
            {
                ID = filterID,
                Title = filterName,
                Index = m_clipContent.Index,
                TrackID = m_clipContent.TrackID,
                Property = dic
            };
            var json = new JsonActionBase(MovieCommand.AddFilter, model);

            return Tuple.Create(model, json);
        }

        /// <summary>
        /// Builds the first basic filter with the per-clip ID and title "piceq"; its Property is
        /// the shared m_basicDic.
        /// </summary>
        private Tuple<AddFilterContent, JsonActionBase> GetAddBscFilterAction(double cVal, double sVal, double bVal)
        {
            m_basicDic.Clear();
            m_basicDic.Add("av.contrast", cVal.ToString());
            m_basicDic.Add("av.brightness", bVal.ToString());
            m_basicDic.Add("av.saturation", sVal.ToString());
            var model = new AddFilterContent()
            {
                ID = m_bscID,
                Title = "piceq",
                Index = m_clipContent.Index,
                TrackID = m_clipContent.TrackID,
                Property = m_basicDic
            };
            var json = new JsonActionBase(MovieCommand.AddFilter, model);

            return Tuple.Create(model, json);
        }

        /// <summary>
        /// The angle goes into transition.fix_rotate_x. For 90 or 270 both scales become
        /// width/height; a 1920x1080 clip gives 1.777… on each axis. Any other angle keeps a scale
        /// of 1.
        /// </summary>
        private Tuple<AddFilterContent, JsonActionBase> GetAddRotateFilterAction(int angle)
        {
            var dic = new Dictionary<object, object>();
            dic.Add("transition.fix_rotate_x", angle.ToString());
            m_rotateRatioX = m_rotateRatioY = 1;
            if (angle == 90 || angle == 270)
                m_rotateRatioX = m_rotateRatioY = m_clipContent.RawModel.Width / (m_clipContent.RawModel.Height * 1.0f);
            dic.Add("transition.scale_x", m_rotateRatioX.ToString());
            dic.Add("transition.scale_y", m_rotateRatioY.ToString());
            var model = new AddFilterContent()
            {
                ID = m_rotateID,
                Title = "rotate",
                Index = m_clipContent.Index,
                TrackID = m_clipContent.TrackID,
                Property = dic
            };
            var json = new JsonActionBase(MovieCommand.AddFilter, model);

            return Tuple.Create(model, json);
        }

        /// <summary>
        /// Rebuilds rather than edits: deletes for every existing flip and rotate filter always
        /// come first, then new filters are added from m_optCmd. The whole set is sent as one
        /// multi-action command, and an empty string is returned when no operation is matched.
        /// </summary>
        private string GetRotateFlipJsonCmd()
        {
            string jsonStr = "";
            if (m_optCmd == null)
            {
                return jsonStr;
            }
            List<IAction> actions = new List<IAction>();
            {
                // 1.Add delete filter action
                IAction delFilterH = GetDelFilter(m_clipContent.AttributeInfo.FilterFlipH);
                // Each reference is nulled as its delete is queued, so AttributeInfo then names
                // only the filters added below.
                m_clipContent.AttributeInfo.FilterFlipH = null;
                if (delFilterH != null) { actions.Add(delFilterH); }
                IAction delFilterV = GetDelFilter(m_clipContent.AttributeInfo.FilterFlipV);
                m_clipContent.AttributeInfo.FilterFlipV = null;
                if (delFilterV != null) { actions.Add(delFilterV); }
                IAction delFilterR = GetDelFilter(m_clipContent.AttributeInfo.FilterRotate);
                m_clipContent.AttributeInfo.FilterRotate = null;
                if (delFilterR != null) { actions.Add(delFilterR); }
                // if original state, return delete commands only
                if (Equals(m_clipContent.AttributeInfo.OriginalState, m_clipContent.AttributeInfo.CurrentState))
                {
                    // In the original state only the deletes are sent, which leaves the clip with
                    // no flip or rotate filter.
                    jsonStr = CommandBuilder.BuildMultActionCommand(actions);
                    return jsonStr;
                }

                // 2.Add add filter action
                if (m_optCmd.Angle != 0)
                {
                    // The filter angle is 360 minus the matched angle, so an operation angle of 90
                    // becomes a filter angle of 270.
                    var rotate = GetAddRotateFilterAction(360 - m_optCmd.Angle);
                    m_clipContent.AttributeInfo.FilterRotate = rotate.Item1;
                    actions.Add(rotate.Item2);
                }
                if (m_optCmd.FlipH == 1)
                {
                    var fh = GetAddFilpFilterAction(
                        new KeyValuePair<string, string>("avfilter.hflip", "1"), m_hID, m_hFlipName
                    );
                    m_clipContent.AttributeInfo.FilterFlipH = fh.Item1;
                    actions.Add(fh.Item2);
                }

                if (m_optCmd.FlipV == 1)
                {
                    var fv = GetAddFilpFilterAction(
                        new KeyValuePair<string, string>("avfilter.vflip", "1"), m_vID, m_vFlipName
                    );
                    m_clipContent.AttributeInfo.FilterFlipV = fv.Item1;
                    actions.Add(fv.Item2);
                }
            }
            jsonStr = CommandBuilder.BuildMultActionCommand(actions);
            return jsonStr;
        }

        /// <summary>
        /// Returns null for a missing filter so callers can skip it; the delete uses the clip's
        /// current Index and TrackID.
        /// </summary>
        private IAction GetDelFilter(ContentBase filterContent)
        {
            IAction action = null;
            if (filterContent != null)
            {
                var delFilter = new DeleteFilterContent
                {
                    FilterID = filterContent.ID,
                    Index = m_clipContent.Index,
                    TrackID = m_clipContent.TrackID,
                };
                action = new JsonActionBase(MovieCommand.DeleteFilter, delFilter);
            }
            return action;
        }

        /// <summary>
        /// Empty commands are dropped. Playback is paused before sending, and the project is marked
        /// changed and the command logged whatever result comes back.
        /// </summary>
        private void SendCmd(string json)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (PlayManager != null && PlayManager.Status == PlayStatus.Play)
                PlayManager.Pause();
            var result = MovieMaker.Bll.CoreServices.MovieMakerClient.DefaultContext.SendCommand(json);
            SingletonBase<ProjectManagerImpl>.Instance.Changed = true;
            var msg = string.Format("execute clip property command:{0},result:{1}", json, result);
            SingletonBase<SolreVioLoger>.Instance.Log(LogType.All, msg, null);
        }

        #endregion Execute Command

        #region Rotate

        private int _angle;

        /// <summary>
        /// Each assignment, even of the same value, pushes an undo entry and runs DoRotate.
        /// </summary>
        public int Angle
        {
            get { return _angle; }
            set
            {
                if (RecordStep)
                    RedoUndoManager.UndoStack.Push(new AngleChangedCommand(this, value, _angle));
                _angle = value;
                DoRotate(_angle);
            }
        }

        private void DoRotate(int rotateValue)
        {
            string json = string.Empty;
            // Applies the angle to CurrentState in place; the MyPoint argument is passed as a new
            // point at 0, 0 tagged "C".
            RotateFlipStateManager.RotateUnWishClock(new MyPoint(0, 0, "C"), rotateValue, m_clipContent.AttributeInfo.CurrentState);
            var opt = RotateFlipStateManager.Match(m_clipContent.AttributeInfo.CurrentState);
            if (opt != null)
            {
                m_optCmd = opt.FirstOrDefault();
            }
            json = GetRotateFlipJsonCmd();
            SendCmd(json);
        }

        /// <summary>
        /// Deletes the flip, rotate, LUT and basic filters in one command and nulls each reference;
        /// nothing is sent if none exist.
        /// </summary>
        private void ClearPropertyEffect()
        {
            var actions = new List<IAction>();
            IAction delFilterH = GetDelFilter(m_clipContent.AttributeInfo.FilterFlipH);
            m_clipContent.AttributeInfo.FilterFlipH = null;
            if (delFilterH != null) { actions.Add(delFilterH); }

            IAction delFilterV = GetDelFilter(m_clipContent.AttributeInfo.FilterFlipV);
            m_clipContent.AttributeInfo.FilterFlipV = null;
            if (delFilterV != null) { actions.Add(delFilterV); }

            IAction delFilterR = GetDelFilter(m_clipContent.AttributeInfo.FilterRotate);
            m_clipContent.AttributeInfo.FilterRotate = null;
            if (delFilterR != null) { actions.Add(delFilterR); }

            IAction delFilterL = GetDelFilter(m_clipContent.AttributeInfo.LutFilter);
            m_clipContent.AttributeInfo.LutFilter = null;
            if (delFilterL != null) { actions.Add(delFilterL); }

            IAction delFilterB = GetDelFilter(m_clipContent.AttributeInfo.FilterBsc);
            m_clipContent.AttributeInfo.FilterBsc = null;
            if (delFilterB != null) { actions.Add(delFilterB); }

            if (actions.Count == 0) { return; }

            string jsonStr = CommandBuilder.BuildMultActionCommand(actions);
            SendCmd(jsonStr);
        }

        #endregion Rotate

        #region adjust

        /// <summary>
        /// Linear map from a 0..1 fraction onto newMin..newMax; for example, Fx(0.8, 1.2, 0.75)
        /// gives 1.1.
        /// </summary>
        private double Fx(double newMin, double newMax, double percent)
        {
            return (newMax - newMin) * percent + newMin;
        }

        /// <summary>
        /// Maps slider positions to filter values and sends them through GetDoBasicStr. With the
        /// default -100..100 range, contrast 50 maps to (150/200) on 0.8..1.2, which is 1.1, and
        /// brightness 100 maps to 0.3.
        /// </summary>
        private void DoBscCore()
        {
            //(oldValue - oldMin) / (oldMax - oldMin) = (newValue - newMin) / (newMax - newMin)
            //newValue = (newMax - newMin) * (oldValue - oldMin) / (oldMax - oldMin) + newMin;
            var diff = SliderMax - SliderMin;
            // Neutral outputs used when a slider sits at 0.
            var cVal = 1d;
            var sVal = 1d;
            var bVal = 0d;

            if (CVal != 0)
                cVal = Fx(m_cValMin, m_cValMax, (CVal - SliderMin) / diff);

            if (SVal != 0)
            {
                // Saturation is split at 0: -100..0 maps onto 0..1 (-50 gives 0.5), and 0..100
                // maps onto 1..3 (50 gives 2).
                if (SVal < 0)
                {
                    sVal = Fx(0, 1, (SVal - SliderMin) / (100));
                }
                else
                {
                    sVal = Fx(1, 3, (SVal - 0) / (100 - 0));
                }
            }

            // Brightness is always mapped; at 0 the fraction is 0.5, giving 0.6 * 0.5 - 0.3 = 0.
            bVal = Fx(m_bValMin, m_bValMax, (BVal - SliderMin) / diff);

            var json = GetDoBasicStr(cVal, sVal, bVal);

            if (string.IsNullOrEmpty(json)) return;
            SendCmd(json);
        }

        /// <summary>
        /// Calls with two List&lt;MyPoint&gt; arguments resolve to this overload rather than
        /// object.Equals. Two null lists count as unequal, and points are compared in order, so the
        /// same points in a different order do not match.
        /// </summary>
        private bool Equals(List<MyPoint> source, List<MyPoint> target)
        {
            if (source == null || target == null)
            {
                return false;
            }
            if (source.Count != target.Count)
            {
                return false;
            }

            for (int i = 0; i < source.Count; i++)
            {
                if (source[i].Equals(target[i]) == false)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion adjust
    }
}
