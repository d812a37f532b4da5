/*
 * Command-line routine that previews a plane and lets the user keep it or pick replacements,
 * writing the result through the ref parameter. After a yes/no prompt, a loop asks for a plane,
 * redraws the preview on it and asks whether to keep it, repeating until Yes is chosen. Cancel or
 * Enter at the keep prompt ends early, and the finally block turns the preview off on every exit.
 */
using Eto.Forms;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Profiles.Core.Profile.Commands
{
    class GetPlaneHelper
    {
        /// <summary>
        /// Get plane from user interactively
        /// </summary>
        public static void GetPlaneInteractively(ref Plane currentPlane, RhinoDoc doc, double displayAxisLength)
        {
            //Showing current plane 
            PlaneDisplay planeDisplay = new PlaneDisplay(currentPlane, displayAxisLength);
            planeDisplay.Enabled = true;
            doc.Views.Redraw();
            try
            {
                bool chooseNewPlane = false;
                // The default is No: "No" maps to false and "Yes" to true, and Enter keeps No; any
                // result other than success returns with the plane unchanged.
                var result = RhinoGet.GetBool("Do you want to choose new plane?", true, "No", "Yes", ref chooseNewPlane);
                if (result != Result.Success)
                {
                    //disable plane display
                    planeDisplay.Enabled = false;
                    return;
                }

                if (chooseNewPlane)
                {
                    //Enter new plane
                    GetOption go;
                    do
                    {
                        //get new plane
                        var newPlane = Soltavex.Ape.RhinoUtils.Utilities.Get.GetPlane();
                        // An invalid plane keeps the previous currentPlane, but the preview is
                        // still redrawn and the keep question still asked.
                        if (!newPlane.HasValue || !newPlane.Value.IsValid)
                        {
                            RhinoApp.WriteLine("Plane was invalid!!");
                        }
                        else
                        {
                            // Written immediately, so a plane picked here stays with the caller
                            // even if the user later cancels or presses Enter.
                            currentPlane = newPlane.Value;
                        }

                        //disable previous plane display
                        planeDisplay.Enabled = false;
                        //instantiate and enable new plane display
                        planeDisplay = new PlaneDisplay(currentPlane, displayAxisLength);
                        planeDisplay.Enabled = true;
                        doc.Views.Redraw();

                        //Ask user if this is the plane they want to keep.
                        go = new GetOption();
                        go.SetCommandPrompt("Do you want to keep this plane?");
                        go.AddOption("Yes");
                        go.AddOption("No");
                        go.AcceptNothing(true);

                        // Calls Get until the user presses Enter, cancels or clicks an option; any
                        // other input asks again.
                        while (go.Result() != GetResult.Nothing && go.Result() != GetResult.Cancel && go.Result() != GetResult.Option)
                        {
                            go.Get();
                        }

                        // Leaving here keeps the last valid plane; only the Yes option ends the
                        // loop normally, while No asks for another plane.
                        if (go.Result() == GetResult.Cancel || go.Result() == GetResult.Nothing)
                        {
                            //disable plane display
                            planeDisplay.Enabled = false;
                            return;
                        }
                    }
                    //option indices start at 1, so "Yes" keeps the plane
                    while (go.Result() != GetResult.Option || go.OptionIndex() != 1);
                }
            }
            finally
            {
                //disable plane display
                planeDisplay.Enabled = false;
            }
        }
    }
}
