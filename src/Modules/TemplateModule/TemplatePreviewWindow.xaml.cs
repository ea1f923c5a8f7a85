/*
 * Shows a template's URL in an embedded browser. Next closes the window and then runs the supplied
 * command with the template model. Back only closes. The browser is disposed whichever way the
 * window closes. The protected constructor makes the single active application window the owner,
 * and Single throws unless exactly one window is active.
 */
using MovieMaker.Models.Base;
using MovieMaker.Models.Interfaces;
using MovieMaker.Models.Model.Templates;
using WelteTra.CustomControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelteTra.Modules.TemplateModule
{
    /// <summary>
    /// TemplatePreviewWindow.xaml
    /// </summary>
    public partial class TemplatePreviewWindow : Window
    {
        public TemplatePreviewWindow(ICommand nextCmd, TemplateModel tplCurrentModel)
            : this()
        {
            try
            {
                m_nextCmd = nextCmd;
                m_tplCurrentModel = tplCurrentModel;
                browserMain.UrlAddress = m_tplCurrentModel.URL;
            }
            catch (Exception)
            {

            }
        }

        protected TemplatePreviewWindow()
        {
            InitializeComponent();
            Owner = Application.Current.Windows.OfType<Window>().Single(w => w.IsActive);
        }

        private TemplateModel m_tplCurrentModel;

        private void TemplatePreviewWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }



        private ICommand m_nextCmd;
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The preview closes before the next step runs. The command runs only when both the
            // command and the model were supplied.
            Close();
            if (m_nextCmd != null && m_tplCurrentModel != null)
            {
                m_nextCmd.Execute(m_tplCurrentModel);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs after the base close handling, so the browser is released on every close path,
            // not only on Next or Back.
            browserMain.DisposeBrowser();
        }
    }
}
