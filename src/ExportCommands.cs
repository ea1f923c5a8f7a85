/*
 * Exposes one shared RoutedCommand named "Export", owned by ExportCommands, through a read-only
 * property.
 */
using System.Windows.Input;

namespace WelteTra
{
    public static class ExportCommands
    {
        private static RoutedCommand exportCommand = new RoutedCommand("Export", typeof(ExportCommands));

        /// <summary>
        ///  导出命令
        /// </summary>
        public static RoutedCommand ExportCommand => exportCommand;
    }
}
