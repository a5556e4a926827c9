/*
 * Backs a window that edits one name. Its DataContext is the window itself, so bindings resolve
 * against properties such as Input. Pressing Enter closes the window and writes Input to the
 * selected annotation if there is one, otherwise to the selected block instance. A message box is
 * shown through the SolidWorks app when neither is set or when the annotation rejects the name.
 * Escape closes the window without writing, and other keys are ignored.
 */
using DraftingExtensions;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace DiffTool
{
    public partial class UserInterface : Window
    {
        public string Input
        {
            get;
            set;
        }

        public SldWorks App;
        public License LicenseInstance;
        public SolidWorks.Interop.sldworks.Annotation SelectedAnnotation;
        public SketchBlockInstance SelectedInstance;

        public UserInterface(SldWorks App, License LicenseInstance, SolidWorks.Interop.sldworks.Annotation SelectedAnnotation, SketchBlockInstance SelectedInstance, string Input)
        {
            this.InitializeComponent();

            this.App = App;
            this.LicenseInstance = LicenseInstance;
            this.SelectedAnnotation = SelectedAnnotation;
            this.SelectedInstance = SelectedInstance;
            this.Input = Input;
            // Set after Input is assigned, so bindings see the initial name.
            this.DataContext = this;
        }

        private void OnKeyDownEvent(object Sender, KeyEventArgs EventArgs)
        {
            if (EventArgs.Key == Key.Enter)
            {
                // The window closes first, and the handler then goes on to apply Input.
                this.Close();

                if (this.SelectedAnnotation != null)
                {
                    // A false return shows a warning, and the window stays closed.
                    if (!this.SelectedAnnotation.SetName(this.Input))
                    {
                        _ = this.App.SendMsgToUser2("Failed to set annotation name. You may have entered a non unique name.", (int)swMessageBoxIcon_e.swMbWarning, (int)swMessageBoxBtn_e.swMbOk);
                    }
                }
                else if (this.SelectedInstance != null)
                {
                    this.SelectedInstance.Name = this.Input;
                }
                else
                {
                    _ = this.App.SendMsgToUser2("DiffTool.UserInterface.OnKeyDownEvent error code 0x1: Annotation and block instance are both null.", (int)swMessageBoxIcon_e.swMbWarning, (int)swMessageBoxBtn_e.swMbOk);
                }   
            }
            else if (EventArgs.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
