/*
 * Hosts a small floating preview window that plays materials and help videos by sending JSON
 * commands to MovieMakerClient.PreviewContext. Once the control has loaded, it makes sure the base
 * clips are in the cache folder and creates a preview service that draws into playPanel's window
 * handle. Messenger messages then show or hide the window. Each show message rebuilds the preview
 * graph: it clears all tracks, adds Track0, adds clips and filters or a transition, and sends
 * startPlay. A hide message sends closePreview, and for filters and transitions it first saves the
 * project to the material's PreviewPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MVVMLight.Messaging;
using MovieMaker.Bll.CoreServices;
using MovieMaker.Bll.Factoty;
using MovieMaker.Bll.Services;
using MovieMaker.Common.Utls;
using MovieMaker.Models;
using MovieMaker.Models.JsonModels;
using MovieMaker.Infrastructure.Enums;
using MovieMaker.Infrastructure.Interfaces;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model;
using MovieMaker.Models.Model.EnumType;
using System.Linq;
using System.Threading;

namespace WelteTra.Modules.PreviewModule
{
	/// <summary>
	/// PreviewPlayer.xaml 的交互逻辑
	/// </summary>
	public partial class PreviewPlayer : UserControl, IView
	{
		/// <summary>
		/// Clip played under a filter preview; this and the two paths below stay null until the
		/// Loaded handler sets them.
		/// </summary>
		string m_effectClip;    //特效背景视频
		/// <summary>
		/// Clip at index 0 in a transition preview.
		/// </summary>
		string m_tranClipA;        //转场A
		/// <summary>
		/// Clip at index 1 in a transition preview; it is also the only clip under a pan-and-zoom
		/// preview.
		/// </summary>
		string m_tranClipB;        //转场B

		public string ModuleName
		{
			get
			{
				return "PreviewPlayer";
			}
		}

		public string RegionName
		{
			get { return RegionNames.PreviewRegion; }
		}

		public void Activate()
		{
		}

		#region 成员
		/// <summary>
		/// playPanel's window handle as an int, passed as WindowID when the preview service is
		/// created.
		/// </summary>
		private int PlayHandle;
		/// <summary>
		/// Material most recently passed to ResetMovie. The preview helpers read its name and
		/// EffectJson, and the hide path reads its type to decide whether to save.
		/// </summary>
		private MaterialModel m_model;
		/// <summary>
		/// Set by "IsTextEditMsg"; when true, the preview window is placed MaxWidth to the left of
		/// the pointer instead of at it.
		/// </summary>
		private bool m_isTextEditOpened;
		#endregion

		#region 构造
		private object _lock = new object();
		public PreviewPlayer()
		{
			InitializeComponent();
			// Everything that needs playPanel's handle and size runs here; the preview service is
			// created last, after the base clip paths are set and the clips are copied.
			this.Loaded += (sender, e) =>
			{
				playPanel.SizeChanged += (s, ee) =>
				{
					// Size changes while the control is unloaded send no resizeWin command.
					if (!this.IsLoaded) return;
					var entity = new ResizeWin { Width = playPanel.Width, Height = playPanel.Height };
					var _json = CommandBuilder.BuildCommand(MovieCommand.resizeWin, entity);
					MovieMakerClient.PreviewContext.PlayControl(_json);
				};
				//创建播放器
				PlayHandle = playPanel.Handle.ToInt32();
				// The three base clips live in a BaseVideo folder under ResCachePath.
				m_effectClip = Path.Combine(PathUtils.ResCachePath, @"BaseVideo", "preview1.webm");
				m_tranClipA = Path.Combine(PathUtils.ResCachePath, @"BaseVideo", "preview2.webm");
				m_tranClipB = Path.Combine(PathUtils.ResCachePath, @"BaseVideo", "preview3.webm");
				// Until the cache holds base clips of its own, the blank ones shipped with the program play.
				if (!Directory.Exists(Path.GetDirectoryName(m_effectClip)))
				{
					// The copy runs only when the folder itself is missing; if the folder exists
					// but some clips are absent, nothing is copied.
					FileSystem.CopyFolder(Path.Combine(PathUtils.AppPath, "Configs", "BaseVideo"), Path.GetDirectoryName(m_effectClip));
				}

				// The service renders into PlayHandle's window using the "cif_320p_25" profile and
				// keeps its cache under CachePath.
				var previewEntity = new OpenMovieContent()
				{
					Profile = "cif_320p_25",
					WindowID = PlayHandle,
					CachePath = PathUtils.CachePath,
				};
				var _json = CommandBuilder.BuildCommand(MovieCommand.createPreviewService, previewEntity);
				MovieMakerClient.PreviewContext.CreateService(_json);
			};

			//textedit是否打开
			Messenger.Default.Register<bool>(this, "IsTextEditMsg", (args) =>
			{
				m_isTextEditOpened = args;
			});

			//素材预览
			Messenger.Default.Register<Tuple<Point, MaterialModel, Visibility>>(this, EnumType.MessageTokenType.ShowPreviewWindow, (args) =>
			{
				// Invoke runs the handler synchronously on the UI thread, so the sender waits
				// until the preview has been reset or closed.
				this.Dispatcher.Invoke(() =>
				{
					if (args.Item3 == Visibility.Visible)
					{
						// A "None" filter or pan-and-zoom item returns here, leaving the window as
						// it was; a "None" item of any other type goes on.
						if (args.Item2.DisplayName == "None")
						{
							if (args.Item2._Type == MaterialType.Filters || args.Item2._Type == MaterialType.PanAndZoom)
							{
								return;
							}
						}

						// Materials not yet downloaded are never previewed.
						if (args.Item2.IsDownload == false)
						{
							return;
						}


						// Converts the screen point to canvas coordinates; e.g. pt.X 500 with
						// MaxWidth 320 and text edit open gives a left edge of 180.
						Point pt = CvsPreview.PointFromScreen(args.Item1);
						if (m_isTextEditOpened)
						{
							Canvas.SetLeft(preview, pt.X - preview.MaxWidth);
						}
						else
						{
							Canvas.SetLeft(preview, pt.X);
						}


						Canvas.SetTop(preview, pt.Y);

						ResetMovie(args.Item2);
						preview.Visibility = Visibility.Visible;
					}
					else
					{
						// Acts only while the window is visible, so a repeated hide message sends
						// no second closePreview.
						if (preview.Visibility == Visibility.Visible)
						{
							//停止播放
							if (m_model != null)
							{
								// Filter and transition previews are saved as a project before
								// closing; SaveProject returns early if PreviewPath already
								// exists.
								if (m_model._Type == MaterialType.Filters || m_model._Type == MaterialType.Transition)
								{
									SaveProject();
								}
							}
							var _json = CommandBuilder.BuildCommand(MovieCommand.closePreview);
							MovieMakerClient.PreviewContext.PlayControl(_json);
							preview.Visibility = Visibility.Collapsed;
						}
					}
				});
			});
			//帮助视频预览
			Messenger.Default.Register<Tuple<Point, Visibility, HelpVideoEnum>>(this, EnumType.MessageTokenType.TryPreviewVideoNotice,(args) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					if (args.Item2 == Visibility.Visible)
					{
						// Same placement rule as the material preview above.
						Point pt = CvsPreview.PointFromScreen(args.Item1);
						if (m_isTextEditOpened)
						{
							Canvas.SetLeft(preview, pt.X - preview.MaxWidth);
						}
						else
						{
							Canvas.SetLeft(preview, pt.X);
						}
						Canvas.SetTop(preview, pt.Y);

						ResetHelpMovie(args.Item3);
						preview.Visibility = Visibility.Visible;
					}
					else
					{
						// Hiding a help video only closes playback; nothing is saved.
						if (preview.Visibility == Visibility.Visible)
						{
							var _json = CommandBuilder.BuildCommand(MovieCommand.closePreview);
							MovieMakerClient.PreviewContext.PlayControl(_json);
							preview.Visibility = Visibility.Collapsed;
						}
					}
				
				});

			});
		}
		#endregion

		#region 预览加载素材并播放
		/// <summary>
		/// Stores the model first, because PreviewEffect, PreviewPandAndZoom, PreviewTransition and
		/// GetAddClipAction all read m_model rather than a parameter.
		/// </summary>
		public void ResetMovie(MaterialModel model)
		{
			m_model = model;

			txtName.Text = m_model.DisplayName;
			//特效预览
			if (model._Type == MaterialType.Filters)
			{
				PreviewEffect();
			}//平移缩放预览
			else if (model._Type == MaterialType.PanAndZoom)
			{
				PreviewPandAndZoom();
			}//转场预览
			else if (model._Type == MaterialType.Transition)
			{
				PreviewTransition();
			}//素材预览
			else
			{
				// Plain materials rebuild the graph from scratch: clear tracks, add Track0, add
				// one clip at index 0, then play.
				var _json = CommandBuilder.BuildCommand(MovieCommand.removeAllTracks);
				MovieMakerClient.PreviewContext.SendCommand(_json);

				//添加轨道
				var trackEntity = new AddTrackContent(TrackType.VideoTrack, "Track0", true);
				_json = CommandBuilder.BuildCommand(MovieCommand.addTrack, trackEntity);
				MovieMakerClient.PreviewContext.SendCommand(_json);

				//预览的地址
				var voideFile = model.PreviewPath;
				var mltService = "avformat";
				// Only pictures of type Image use the freeimage service; everything else uses
				// avformat.
				if (model._Type == MaterialType.Image && model.Category == MediaType.Pictures)
				{
					mltService = "freeimage";
				}
				// Out is the inclusive last frame index: FpsLength 125 gives "124", and FpsLength
				// 0 gives "-1".
				var voideEnd = (model.FpsLength - 1).ToString();
				if (model._Type == MaterialType.Text)
				{
					// Text materials play their rendered TextVideoPath instead of PreviewPath.
					voideFile = model.TextVideoPath;
				}


				var clipEntity = new AddClipContent()
				{
					In = "0",
					Out = voideEnd,
					Index = 0,
					MltService = mltService,
					Resource = voideFile,
					Title = model.EffectName,
					Type = ClipType.VideoClip.ToString(),
					TrackID = "Track0"
				};

				_json = CommandBuilder.BuildCommand(MovieCommand.addClip, clipEntity);
				MovieMakerClient.PreviewContext.SendCommand(_json);


				//开始播放
				var playEntity = new RePlayContent()
				{
					AutoPlay = true,
					Height = playPanel.Height,
					Width = playPanel.Width,
					Position = 1
				};
				// startPlay sizes playback to the panel's current Width and Height and starts at
				// position 1 with AutoPlay on.
				_json = CommandBuilder.BuildCommand(MovieCommand.startPlay, playEntity);
				MovieMakerClient.PreviewContext.PlayControl(_json);
			}
		}
		/// <summary>
		/// Plays the help video named after the enum value, e.g.
		/// HelpVideoAppPath/&lt;value&gt;.webm, using the same graph steps as a plain material.
		/// </summary>
		private void ResetHelpMovie(HelpVideoEnum helpVideoEnum)
		{
			txtName.Text = helpVideoEnum.ToString();

			var _json = CommandBuilder.BuildCommand(MovieCommand.removeAllTracks);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			//添加轨道
			var trackEntity = new AddTrackContent(TrackType.VideoTrack, "Track0", true);
			_json = CommandBuilder.BuildCommand(MovieCommand.addTrack, trackEntity);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			string voideFile = Path.Combine(PathUtils.HelpVideoAppPath, $"{ helpVideoEnum}.webm");
			var mltService = "avformat";
			// Unlike GetAddClipAction, there is no 124 fallback here; the length is read straight
			// from the file's properties.
			var voideEnd = (FileOpration.GetVideoProperties(voideFile, null, 0).Video.Length - 1).ToString();

			var clipEntity = new AddClipContent()
			{
				In = "0",
				Out = voideEnd,
				Index = 0,
				MltService = mltService,
				Resource = voideFile,
				Title = txtName.Text,
				Type = ClipType.VideoClip.ToString(),
				TrackID = "Track0"
			};

			_json = CommandBuilder.BuildCommand(MovieCommand.addClip, clipEntity);
			MovieMakerClient.PreviewContext.SendCommand(_json);


			//开始播放
			var playEntity = new RePlayContent()
			{
				AutoPlay = true,
				Height = playPanel.Height,
				Width = playPanel.Width,
				Position = 1
			};
			_json = CommandBuilder.BuildCommand(MovieCommand.startPlay, playEntity);
			MovieMakerClient.PreviewContext.PlayControl(_json);
		}

		/// <summary>
		/// Forwards to ResizeWin, which carries its own IsLoaded guard.
		/// </summary>
		private void playPanel_SizeChanged(object sender, EventArgs e)
		{
			ResizeWin();
		}
		//特效预览
		private void PreviewEffect()
		{

			// Filter preview: the filter from m_model is laid over the fixed base clip
			// m_effectClip.
			var _json = CommandBuilder.BuildCommand(MovieCommand.removeAllTracks);
			MovieMakerClient.PreviewContext.SendCommand(_json);
			//添加轨道
			var trackEntity = new AddTrackContent(TrackType.VideoTrack, "Track0", true);
			_json = CommandBuilder.BuildCommand(MovieCommand.addTrack, trackEntity);
			MovieMakerClient.PreviewContext.SendCommand(_json);


			var actionsList = new List<IAction>();

			//添加片段赋值响应为默认图片
			var voideFile = m_effectClip;
			var mltService = "avformat";
			// The base clip's range is fixed at frames 0 to 124 (125 frames) without reading the
			// file, unlike PreviewPandAndZoom.
			var voideEnd = (124).ToString();

			var clipEntity = new AddClipContent()
			{
				In = "0",
				Out = voideEnd,
				Index = 0,
				MltService = mltService,
				Resource = voideFile,
				Title = m_model.DisplayName,
				Type = ClipType.VideoClip.ToString(),
				TrackID = "Track0"
			};
			var clipAction = new JsonActionBase(MovieCommand.addClip, clipEntity);

			actionsList.Add(clipAction);

			// Copies each EffectJson key and value into an object dictionary; a repeated key would
			// make ToDictionary throw ArgumentException.
			var filterPropery = m_model.EffectJson.ToDictionary(a => (object)a.Key, a => (object)a.Value);

			//添加滤镜
			var filterEntity = new AddFilterContent()
			{
				In = clipEntity.In,
				Out = clipEntity.Out,
				Title = m_model.EffectName,
				TrackID = "Track0",
				Property = filterPropery,
				Index = 0
			};
			// The filter spans exactly the clip's In and Out on Track0 at index 0.
			var filterAction = new JsonActionBase(MovieCommand.addFilter, filterEntity);

			actionsList.Add(filterAction);

			// Clip and filter go in one multi-action command with the clip first, so the filter's
			// index 0 names the clip added in the same batch.
			_json = CommandBuilder.BuildMultActionCommand(actionsList);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			//开始播放
			var playEntity = new RePlayContent()
			{
				AutoPlay = true,
				Height = playPanel.Height,
				Width = playPanel.Width,
				Position = 1
			};
			_json = CommandBuilder.BuildCommand(MovieCommand.startPlay, playEntity);
			MovieMakerClient.PreviewContext.PlayControl(_json);

			// Blocks the calling thread for 400 ms after play starts; from the message handler,
			// that is the UI thread.
			Thread.Sleep(400);

		}

		//转场预览
		private void PreviewTransition()
		{
			// Transition preview: two base clips back to back on Track0, with m_model's transition
			// between indexes 0 and 1.
			var _json = CommandBuilder.BuildCommand(MovieCommand.removeAllTracks);
			MovieMakerClient.PreviewContext.SendCommand(_json);
			//添加轨道
			var trackEntity = new AddTrackContent(TrackType.VideoTrack, "Track0", true);
			_json = CommandBuilder.BuildCommand(MovieCommand.addTrack, trackEntity);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			var actionsList = new List<IAction>();
			IAction aClip = GetAddClipAction(m_tranClipA, 0);
			IAction bClip = GetAddClipAction(m_tranClipB, 1);
			// tranTime 2 at 25 fps with the default TimeInternal gives In "25" and Out "25"
			// frames.
			IAction tran = GetAddTranAction("Track0", 0, 1, 2, m_model, 25);
			actionsList.Add(aClip);
			actionsList.Add(bClip);
			actionsList.Add(tran);
			_json = CommandBuilder.BuildMultActionCommand(actionsList);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			//开始播放
			var playEntity = new RePlayContent()
			{
				AutoPlay = true,
				Height = playPanel.Height,
				Width = playPanel.Width,
				Position = 1
			};
			_json = CommandBuilder.BuildCommand(MovieCommand.startPlay, playEntity);
			MovieMakerClient.PreviewContext.PlayControl(_json);
		}
		//平移缩放预览
		private void PreviewPandAndZoom()
		{
			// Pan-and-zoom preview: m_model's effect is applied as a filter over m_tranClipB for
			// its whole length.
			var _json = CommandBuilder.BuildCommand(MovieCommand.removeAllTracks);
			MovieMakerClient.PreviewContext.SendCommand(_json);
			//添加轨道
			var trackEntity = new AddTrackContent(TrackType.VideoTrack, "Track0", true);
			_json = CommandBuilder.BuildCommand(MovieCommand.addTrack, trackEntity);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			var actionsList = new List<IAction>();

			//添加片段赋值响应为默认图片
			var voideFile = m_tranClipB;
			var mltService = "avformat";
			var voideEnd = 124.ToString();
			// Out falls back to 124 when the properties or their Video part are null; otherwise it
			// is the length minus 1.
			var videoInfo = FileOpration.GetVideoProperties(m_tranClipB, "", 0);
			if (videoInfo != null)
			{
				if (videoInfo.Video != null)
				{
					voideEnd = (videoInfo.Video.Length - 1).ToString();
				}
			}
			var clipEntity = new AddClipContent()
			{
				In = "0",
				Out = voideEnd,
				Index = 0,
				MltService = mltService,
				Resource = voideFile,
				Title = m_model.DisplayName,
				Type = ClipType.VideoClip.ToString(),
				TrackID = "Track0"
			};
			var clipAction = new JsonActionBase(MovieCommand.addClip, clipEntity);

			actionsList.Add(clipAction);

			var filterPropery = m_model.EffectJson.ToDictionary(a => (object)a.Key, a => (object)a.Value);

			//添加滤镜
			var filterEntity = new AddFilterContent()
			{
				In = clipEntity.In,
				Out = clipEntity.Out,
				Title = m_model.EffectName,
				TrackID = "Track0",
				Property = filterPropery,
				Index = 0
			};
			var filterAction = new JsonActionBase(MovieCommand.addFilter, filterEntity);

			actionsList.Add(filterAction);

			_json = CommandBuilder.BuildMultActionCommand(actionsList);
			MovieMakerClient.PreviewContext.SendCommand(_json);

			//开始播放
			var playEntity = new RePlayContent()
			{
				AutoPlay = true,
				Height = playPanel.Height,
				Width = playPanel.Width,
				Position = 1
			};
			_json = CommandBuilder.BuildCommand(MovieCommand.startPlay, playEntity);
			MovieMakerClient.PreviewContext.PlayControl(_json);

			Thread.Sleep(400);

		}
		#endregion

		#region 保存工程
		/// <summary>
		/// Writes the current preview graph to m_model.PreviewPath, but only when no file exists
		/// there yet.
		/// </summary>
		private void SaveProject()
		{
			//判断保存的滤镜和转场预览文件是否存在
			//存在则不保存工程文件
			if (File.Exists(m_model.PreviewPath))
				return;
			var savePath = m_model.PreviewPath;
			var saveEntity = new ProjectContent()
			{
				FileName = savePath,
			};
			var _json = CommandBuilder.BuildCommand(MovieCommand.saveProject, saveEntity);
			MovieMakerClient.PreviewContext.SendCommand(_json);
		}

		#endregion

		#region 获取添加片段JOSN
		/// <summary>
		/// Builds an addClip action on Track0 at the given index, covering the whole file. m_model
		/// must be set, since its DisplayName becomes the title.
		/// </summary>
		private IAction GetAddClipAction(string clipFile, int index)
		{
			var voideFile = clipFile;
			var voideEnd = 124.ToString();

			var videoInfo = FileOpration.GetVideoProperties(clipFile, "", 0);
			if (videoInfo != null)
			{
				if (videoInfo.Video != null)
				{
					voideEnd = (videoInfo.Video.Length - 1).ToString();
				}
			}
			var mltService = "avformat";
			var clipEntity = new AddClipContent()
			{
				In = "0",
				Out = voideEnd,
				Index = index,
				MltService = mltService,
				Resource = voideFile,
				Title = m_model.DisplayName,
				Type = ClipType.VideoClip.ToString(),
				TrackID = "Track0"
			};

			return new JsonActionBase(MovieCommand.addClip, clipEntity);
		}
		#endregion

		#region 获取添加转场JSON
		/// <summary>
		/// Converts the transition's length in seconds into frame counts for In and Out, using the
		/// chosen TransitionType, and copies EffectJson into the properties.
		/// </summary>
		private IAction GetAddTranAction(string trackID, int clipAIndex, int clipBIndex, int tranTime, MaterialModel model, double fps, TransitionType tranType = TransitionType.TimeInternal)
		{
			var propertyDic = new Dictionary<object, object>();
			foreach (var element in model.EffectJson)
			{
				propertyDic.Add(element.Key, element.Value);
			}

			var inStr = "";
			var outStr = "";
			// Half the time in seconds, e.g. tranTime 2 gives 1.0 and tranTime 3 gives 1.5.
			var half = tranTime / 2.0;
			switch (tranType)
			{
				case TransitionType.TimeInternal:
					// A zero time is raised to 1 second per side, so tranTime 0 at 25 fps still
					// gives "25" and "25".
					half = half == 0 ? 1 : half;
					inStr = (fps * half).ToString();
					outStr = (fps * half).ToString();
					break;
				// Whole overlap on clip A: tranTime 2 at 25 fps gives In "50" and Out "0".
				case TransitionType.IncludeInternalA:
					inStr = (fps * tranTime).ToString();
					outStr = (0).ToString();
					break;
				// Mirror of the case above: In "0" and Out equal to fps times tranTime.
				case TransitionType.IncludeInternalB:
					inStr = (0).ToString();
					outStr = (fps * tranTime).ToString();
					break;
			}

			var tranEntity = new AddTransitionContent()
			{
				In = inStr,
				Out = outStr,
				Index_A = clipAIndex,
				Index_B = clipBIndex,
				Title = model.EffectName,
				TrackID_A = trackID,
				TrackID_B = trackID,
				Property = propertyDic,
				TrackType = TransitionCategory.Video,
			};
			return new JsonActionBase(MovieCommand.addVideoTransition, tranEntity);
		}

		#endregion

		#region 重置播放尺寸
		/// <summary>
		/// Sends the panel's current size to the preview service and logs it to the console when
		/// PlayControl reports success.
		/// </summary>
		private void ResizeWin()
		{
			if (!IsLoaded) return;
			var re = new ResizeWin { Width = playPanel.Width, Height = playPanel.Height };
			var _json = CommandBuilder.BuildCommand(MovieCommand.resizeWin, re);
			var isSuccess = MovieMakerClient.PreviewContext.PlayControl(_json);
			if (isSuccess)
			{
				Console.WriteLine("{0},{1}", re.Width, re.Height);
			}
		}
		#endregion





	}

}
