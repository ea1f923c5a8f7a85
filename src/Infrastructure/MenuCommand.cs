/*
 * Holds the data behind a menu button. MenuCommand pairs the display settings with the command the
 * button runs. MenuInfo carries size, tip text, shortcut, style key and owning module name.
 */
using System.Windows.Input;

namespace WelteTra.Infrastructure
{
    /// <summary>
    /// 菜单命令
    /// </summary>
    public class MenuCommand
    {
        /// <summary>
        /// 菜单命令视图
        /// </summary>
        public MenuInfo MenuCommandInfo { get; set; }

        /// <summary>
        /// 菜单命令
        /// </summary>
        public ICommand MenuDelegateCommand { get; set; }
    }

    public class MenuInfo
    {
        /// <summary>
        /// The constructor sets six values. ImageSource, MenuType, Tag and ContextMenu must be
        /// assigned afterwards if needed.
        /// </summary>
        public MenuInfo(int width, int height, string tipTxt, KeyGesture keyGesture, string styleKey, string moduleName)
        {
            this.BtnWidth = width;
            this.BtnHeight = height;
            // The tip text passed in is stored in ImageTag; there is no separate tooltip property.
            this.ImageTag = tipTxt;
            this.KeyInputGesture = keyGesture;
            this.BtnStyleKey = styleKey;
            this.ModuleName = moduleName;
        }
        public string ModuleName { get; set; }

        public int BtnWidth { get; set; }
        public int BtnHeight { get; set; }

        public System.Uri ImageSource { get; set; }

        public string ImageTag { get; set; }
        public WelteTra.Infrastructure.TopMenuType MenuType { get; set; }
        public KeyGesture KeyInputGesture { get; set; }
        public string BtnStyleKey { get; set; }
        public object Tag { get; set; }
        public object ContextMenu { get; set; }
    }
}
