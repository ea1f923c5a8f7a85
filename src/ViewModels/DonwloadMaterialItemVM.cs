/*
 * Holds one material entry for a download list: an id, name and type assigned once by the
 * constructor, plus a progress value and progress text whose setters go through SetProperty so
 * that bound progress bars and labels can follow a download as it advances.
 */
using GalaSoft.MvvmLight.Ioc;
using MovieMaker.Models;
using MovieMaker.MVVM;
using MovieMaker.DependencyInjection;
using MovieMaker.Infrastructure.Interfaces;

namespace WelteTra.ViewModels
{
    public class DonwloadMaterialItemVM: ViewModelBase
    {
        #region Property
        /// <summary>
        /// Id, Name and TypeName are plain auto-properties whose setters call nothing, so later
        /// changes to them are not pushed to bindings the way the progress fields are.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public string TypeName { get; set; }

        private float _progressValue = 0;
        /// <summary>
        /// 下载进度条属性显示值
        /// </summary>
        public float ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                this.SetProperty(ref _progressValue, value);
            }
        }

        private string _progressText = string.Empty;
        /// <summary>
        /// 下载进度文本
        /// </summary>
        public string ProgressText
        {
            get
            {
                return _progressText;
            }
            set
            {
                this.SetProperty(ref _progressText, value);
            }
        }


        #endregion


        /// <summary>
        /// ProgressValue is assigned through its setter. ProgressText is not set here and stays
        /// empty until a caller assigns it.
        /// </summary>
        public DonwloadMaterialItemVM(string mId,string name, string typeName, float progressValue)
        {
            Name = name;
            TypeName = typeName;
            ProgressValue = progressValue;
            Id = mId;
        }
    }
}
