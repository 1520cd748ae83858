using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace DemoFlow
{
    public partial class App : Application
    {
        public App()
        {
            // The handlers are attached before InitializeComponent so that no event is raised
            // before they exist.
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;
            InitializeComponent();
        }


        #region Startup

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Every page is created up front, so all their constructors run at startup, including
            // the one that builds the shapes palette.
            var viewer = new PageViewer();
            viewer.AddPage("Example 1: State diagram", new PageStateDiagram());
            viewer.AddPage("Example 2: Flowchart diagram", new PageFlowChart());
            viewer.AddPage("Example 3: WorkFlow", new PageWorkFlow());
            viewer.AddPage("Example 4: Genealogy", new PageGenealogy());
            viewer.AddPage("Example 5: Cause Effect", new PageCauseEffect());
            viewer.AddPage("Example 6: Social Network", new PageSocialNetwork());
            viewer.AddPage("Example 7: Network", new PageNetwork());
            viewer.AddPage("Navigation: Basic", new PageBasic());
            viewer.AddPage("Navigation: Connection", new PageConnection());
            viewer.AddPage("Navigation: Cycles", new PageCycles());
            viewer.AddPage("Navigation: Path", new PagePath());
            viewer.AddPage("Layout: Hierarchic", new PageHierarchicLayout());
            viewer.AddPage("Layout: Tree", new PageTreeLayout());
            viewer.AddPage("Layout: Symmetric", new PageSymmetricLayout());
            viewer.AddPage("Layout: Orthogonal", new PageOrthogonalLayout());
            viewer.AddPage("Layout: Series Parallel", new PageSeriesParallelLayout());
            viewer.AddPage("Shapes", new PageShapes());
            viewer.AddPage("Arrows", new PageArrows());
            viewer.AddPage("Custom Undo", new PageCustomUndo());
            viewer.AddPage("Serialize", new PageSerialize());
            viewer.AddPage("Connectors", new PageConnectors());
            viewer.AddPage("Rigid links", new PageRigidLinks());
            viewer.AddPage("Blinking items", new PageBlinkingItems());
            viewer.AddPage("Stress", new PageStress());
            // The name must match the title of one of the pages added above exactly.
            viewer.SelectPage("Example 1: State diagram");
            this.RootVisual = viewer;
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // If the app is running outside of the debugger then report the exception using
            // the browser's exception mechanism. On IE this will display it a yellow alert 
            // icon in the status bar and Firefox will display a script error.
            if (!Debugger.IsAttached)
            {

                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                // For production applications this error handling should be replaced with something that will 
                // report the error to the website and stop the application.
                e.Handled = true;
                // Reporting is deferred to the dispatcher so the browser call runs outside the
                // exception handler itself.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Double quotes are replaced and CRLF line breaks are escaped so the message can
                // sit inside a quoted JavaScript string literal without ending it early.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                // Any failure while evaluating the script is swallowed here, so reporting an error
                // can never raise a second one.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
