using DashEditor.Utils;
using System;
using System.Windows;

namespace DashEditor
{
    public partial class App : Application
    {
        /// <summary>
        /// Runs before the main window is created: the folders under the data folder
        /// MainWindow creates (Documents\XAP DATA\DashEditor2). PATH_CONFIGS ends with a
        /// separator because configuration paths are built as PATH_CONFIGS + name; PATH_LOGOS,
        /// PATH_MASKS and PATH_FONTS do not, their callers append "\file".
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            GalvozaPath.ROOT_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\XAP DATA\DashEditor2\";
            GalvozaPath.PATH_CONFIGS = GalvozaPath.ROOT_PATH + @"Configs\";
            GalvozaPath.PATH_LOGOS = GalvozaPath.ROOT_PATH + "Logos";
            GalvozaPath.PATH_MASKS = GalvozaPath.ROOT_PATH + "Masks";
            GalvozaPath.PATH_FONTS = GalvozaPath.ROOT_PATH + "Fonts";
            base.OnStartup(e);
        }
    }
}
