using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Diagnostics;


namespace OverlayTextImage
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        // Code to execute if a managed exception is raised by the Silverlight
        // control and not otherwise handled by the application (for example,
        // from a method invoked from the EntryPointAssembly parameter to the
        // CreateSilverlight JavaScript function). 
        private void Application_UnhandledException(object sender,
            ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the
            // exception by throwing an error on the browser's JavaScript stack.
            if (!Debugger.IsAttached)
            {
                // Marking the exception handled keeps the plugin running, and the report is posted
                // to the dispatcher so it runs after this handler returns.
                e.Handled = true;
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    ReportErrorToDOM(e);
                });
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            // Any failure while reporting is ignored, so the report never raises a second
            // unhandled exception.
            try
            {

                string errMsg = e.ExceptionObject.Message +
                e.ExceptionObject.StackTrace;
                // Double quotes become single quotes and CRLF becomes a literal \n, so the message
                // fits inside the double-quoted JavaScript string passed to Eval.
                errMsg = errMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                System.Windows.Browser.HtmlPage.Window.Eval(
                    "throw new Error(\"Unhandled Error in Silverlight Application " +
                    errMsg + "\");");

            }
            catch (System.Exception)
            {
            }
        }
    }
}
