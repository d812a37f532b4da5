using Rhino;
using Serilog;
using System;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Trigger
{
    /// <summary>
    /// Generic spark class that can be connected in Grasshopper to a trigger element and is used to communicate with Rhino.
    /// </summary>
    [Serializable]
    public abstract class ApeSparkBase : ISerializable
    {
        /// <summary>
        /// Primary method that is called in Grasshopper to trigger the spark action. Do not throw exceptions when handling errors, instead log as an error and output a string explaining the problem.
        /// </summary>
        /// <returns>A string that explains the result of the executed spark.</returns>
        public abstract string Execute();

        public abstract void GetObjectData(SerializationInfo info, StreamingContext context);

        /// <summary>
        /// Runs the action inside an undo record and returns focus to the main window afterwards.
        /// </summary>
        protected void WrapInUndo(RhinoDoc doc, string undoName, Action action)
        {
            var undoId = doc.BeginUndoRecord(undoName);

            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                // Exceptions are logged as warnings and not rethrown, in line with the rule that
                // Execute reports problems as text.
                Log.Warning("An error occured during handling of an action: " + ex.Message);
            }
            finally
            {
                // The record is always closed, even after a failure, so the document is never left
                // with an open undo record.
                doc.EndUndoRecord(undoId);
            }
            RhinoApp.SetFocusToMainWindow(doc);
        }
    }
}
